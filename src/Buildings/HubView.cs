/*
 * Empty subclass of MB; HearthView keeps an array of these and toggles each one by hub index.
 */
using UnityEngine;
using UnityEngine.ParticleSystemJobs;

namespace Rendania.Buildings
{
    public class HubView : MB
    {
    }
}
