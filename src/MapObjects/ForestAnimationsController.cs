/*
 * Keeps forest animation and wind in step with the game. Once the game is ready, it fires the
 * animator trigger named after the current season and fires it again on each season change. Every
 * frame it copies the wind speed, strength and direction fields into global shader properties.
 */
using Rendania.Model;
using UniRx;
using UnityEngine;

namespace Rendania.MapObjects
{
public class ForestAnimationsController : GameMB
{
    [Header("References")]
    [SerializeField] private Animator animator;

    [Header("To Animate")]
    [SerializeField] private float   windSpeed;
    [SerializeField] private float   windStrenght;
    [SerializeField] private Vector2 windDirection;

    private void Start()
    {
        CallWhenGameReady(SetUp);
    }

    private void SetUp()
    {
        AnimateSeason(CalendarService.Season);
        CalendarService.OnSeasonChanged.Subscribe(AnimateSeason);
    }

    private void AnimateSeason(Season season)
    {
        // Animator trigger names must match the names of the Season values.
        animator.SetTrigger(season.ToString());
    }

    private void Update()
    {
        Shader.SetGlobalFloat("Vector1_87b9c3ae33aa4f968c17d0c612b0fdac", windStrenght);
        Shader.SetGlobalFloat("Vector1_2e2efa18a9e54cb79cc40d7b7c53a687", windSpeed);
        Shader.SetGlobalVector("Vector2_8d9705dd84074860bb4470cf960d27cb", windDirection);
    }

    private void EditorSetUp()
    {
        this.EnsureComponent(animator, out animator);
    }
}
}
