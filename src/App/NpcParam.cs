/*
 * Holds tuning for one NPC: type, model, spawn and patrol position IDs, a bullet ID, and default
 * values for search, chase, movement, attack and patrol. Fields prefixed up sit beside the base
 * values they are named after, and upThreshold is a separate integer; this class applies none of
 * them itself.
 */
using UnityEngine;

namespace App
{
    public class NpcParam : LocalParamBase
    {

        public string type;

        public string model;

        public string spawnPosId;
        public float spawnDelay;
        public string bimId;

        public float life = 100f;
        public float attackAssist;

        public string patrolPosId;

        public float searchMin = 2.0f;
        public float searchAng = 45.0f;
        public float searchLength = 7.5f;
        public float chaseTime = 5.0f;
        public float chaseRadius = 3.0f;
        public float moveSpeed = 1.5f;
        public float moveAccel = 8f;
        public float angularSpeed = 120f;
        public float attackFreq = 5f;
        public float reticleRange = 2f;
        public float throwRate = 1f;

        public float upLife = 10f;

        public float upSearchRate = 0.1f;
        public float upChaseRate = 0.1f;
        public float upMove = 0.2f;
        public float upAccel = 0.1f;
        public float upAngular = 0.1f;
        /// <summary>
        /// upReticleRange and upAttackFreq default to -0.1, the only negative up values.
        /// </summary>
        public float upReticleRange = -0.1f;
        public float upAttackFreq = -0.1f;
        public float upThrowRate = 0.1f;

        public int upThreshold = 50;

        public float patrolSpeed = 5.0f;
        public float patrolStopTime = 5.0f;
        public float patrolStopFreq = 5.0f;

        public float battleContTime = 10.0f;

        public float stepLength = 1.0f;
    }
}
