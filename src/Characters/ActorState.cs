/*
 * Plain mutable record for one actor: id, building, profession, timing values, carried good and
 * the pose Actor saves each frame; isAlive starts true.
 */
using UnityEngine;

namespace Rendania.Characters
{
    public class ActorState
    {
        public int id;
        public int building;
        public float lastUpdate;
        public string profession;
        public float arrivalTime;
        public Model.Good carriedGood;
        public int workId;
        public float lastConfusion;
        public Vector3 position;
        public Quaternion rotation;
        public bool isAlive = true;
    }
}
