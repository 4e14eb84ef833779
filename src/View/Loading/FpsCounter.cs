/*
 * Shows a frame rate averaged over blocks of 60 frames. It shows or hides itself to follow the FPS
 * counter client preference once the meta controller is ready.
 */
using TMPro;
using UnityEngine;
using UniRx;

namespace Rendania.View.Loading
{
    public class FpsCounter : MB
    {
        [SerializeField] TMP_Text counter;

        int count = 60;
        int samples = 60;
        float totalTime;

        void OnEnable()
        {
            count = 60;
            samples = 60;
            totalTime = 0.0f;
        }

        void Start()
        {
            CallWhenMetaControllerReady(SetUp);
        }

        void SetUp()
        {
            ClientPrefsService.FPSCounter.Subscribe(SetActive).AddTo(this);
        }

        void Update()
        {
            // Counts down from samples and sums unscaled time, so time scale does not change the
            // result. At zero, for example, 60 frames over 0.5 s gives 120, and then a new block
            // starts.
            count--;
            totalTime += Time.unscaledDeltaTime;
            if(count <= 0)
            {
                float fps = samples / totalTime;
                counter.text = fps.RoundToInt().ToString();
                totalTime = 0;
                count = samples;
            }
        }

        void EditorSetUp()
        {
            this.EnsureComponent(ref counter, "Counter");
        }
    }
}
