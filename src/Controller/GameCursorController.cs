/*
 * Switches the cursor texture between a default and a destruction texture as the building
 * destruction mode stream changes, and puts the default back when the component is disabled.
 */
using System;
using UniRx;
using UnityEngine;

namespace Rendania.Controller
{
    public class GameCursorController : GameMB
    {
        [SerializeField]
        Texture2D defaultTexture;
        [SerializeField]
        Texture2D destructionTexture;

        void Start()
        {
            GameMB.ModeService.BuildingDestructionMode
                .Subscribe(OnDestructionMode)
                .AddTo(this);
        }

        void OnDestructionMode(bool isOn)
        {
            SetCursor(isOn ? destructionTexture : defaultTexture);
        }

        void SetCursor(Texture2D tex)
        {
            // Vector2.zero puts the hotspot at the texture's top-left corner, and CursorMode.Auto
            // uses a hardware cursor where the platform supports one.
            Cursor.SetCursor(tex, Vector2.zero, CursorMode.Auto);
        }

        void OnDisable()
        {
            Log.Info("[Quit] OnDisable - Game Cursor");
            SetCursor(defaultTexture);
            Log.Info("[Quit] OnDisable - Game Cursor - Completed");
        }
    }
}
