/*
 * Snapshots the ActiveSelf state of every ISlot under this object, inactive ones included, and
 * calls the HorizontalLayout again whenever any of them changes.
 */
using Rendania.View;
using UnityEngine;
using System.Linq;

namespace Rendania.View
{
public class HorizontalLayoutRebuilder : MB
{
    [SerializeField] HorizontalLayout layout;

    ISlot[] elements;
    bool[] status;

    void Start()
    {
        // The element set is fixed here; children added later are not tracked.
        elements = GetComponentsInChildren<ISlot>(true);
        status = elements.Select(e => e.ActiveSelf).ToArray();
        Update();
    }

    void Update()
    {
        if (!IsDirty()) return;
        Rebuild();
    }

    bool IsDirty()
    {
        for (int i = 0; i < elements.Length; i++)
            if (elements[i].ActiveSelf != status[i])
                return true;

        return false;
    }

    void Rebuild()
    {
        layout.Rebuild(elements);
        for (int i = 0; i < elements.Length; i++)
            status[i] = elements[i].ActiveSelf;
    }

    void Reset() => EnsureComponent(layout, out layout);
}
}
