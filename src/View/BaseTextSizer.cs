/*
 * Abstract base for text sizers; subclasses such as HorizontalTextSizer implement ForceRebuild.
 */
using UnityEngine;

namespace Rendania.View
{
public abstract class BaseTextSizer : MB
{
    public abstract void ForceRebuild();
    
}
}
