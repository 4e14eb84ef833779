/*
 * Moves the right HUD's top edge between two offsets, using witchTwitchTopOffset while a Twitch
 * chat game is active and defaultTopOffset otherwise. It reacts to every change in that state
 * after the game is ready.
 */
using System;
using UniRx;
using UnityEngine;

namespace Rendania.View.HUD.Orders
{
    public class RightHUD : GameMB
    {
        [Header("Settings")]
        [SerializeField] private float defaultTopOffset;
        [SerializeField] private float witchTwitchTopOffset;

        void Start() => CallWhenGameReady(SetUp);

        void SetUp()
        {
            PrepareForEvents();
        }

        void PrepareForEvents()
        {
            TwitchChatGameService.IsChatGameActive.Subscribe(UpdateSize).AddTo(this);
        }

        void UpdateSize(bool isChatActive) =>
            RectTransform.SetTop(isChatActive ? witchTwitchTopOffset : defaultTopOffset);
    }
}
