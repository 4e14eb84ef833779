/*
 * Holds the scene-assigned default and ironman NPC models, which the world controller exposes
 * through its Refs property.
 */
using Rendania.Model;
using Rendania.Model.Narration;
using UnityEngine;

namespace Rendania.Controller
{
    public class WorldRefs : MonoBehaviour
    {
        public NPCModel defaultNPC;
        public NPCModel ironmanNPC;
    }
}
