/*
 * Measures frames per second over windows of at least one second and keeps the object alive across
 * scene loads.
 */
using UnityEngine;


namespace Zenlavan
{
    public class FPSMeasure : MonoBehaviour
    {
        protected int _tick = 0;
        protected float _elapsed = 0.0f;
        protected float _fps = 0.0f;

        public float FPS { get { return _fps; } }

        void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        // Update is called once per frame
	    void Update ()
	    {
            ++_tick;
            _elapsed += Time.deltaTime;
            if(1.0f <= _elapsed)
            {
                // Example: 61 frames over 1.02 seconds gives about 59.8; the window then restarts
                // from zero.
                _fps = _tick / _elapsed;
                _tick = 0;
                _elapsed = 0.0f;
            }
	    }
    }
}
