using UnityEngine;

namespace TALNETRO
{
    /// <summary>
    /// A tutorial finger: once played, it moves along its path's points (viewport points placed on
    /// the screen), waits stopFor seconds at each and starts over, until stopped.
    /// </summary>
    public class FingerContainer : MonoBehaviour
    {
        // Seconds to move from one point to the next.
        public float moveTime = 1f;

        private Vector3[] _positions;
        private float _stopFor;
        private bool _isUpdating;
        private int _index;
        private float _moved;
        private float _waited;

        public void Initialize(Finger finger, float stopFor)
        {
            _positions = finger.Positions;
            _stopFor = stopFor;
            transform.position = ToScreen(_positions[0]);
        }

        public void Play()
        {
            _index = 0;
            _moved = 0f;
            _waited = 0f;
            _isUpdating = true;
            transform.position = ToScreen(_positions[0]);
        }

        public void StopUpdate()
        {
            _isUpdating = false;
        }

        void Update()
        {
            if (!_isUpdating)
                return;

            // Waits at the point reached, then moves on to the next one (the last leads back to
            // the first).
            if (_waited < _stopFor)
            {
                _waited += Time.deltaTime;
                return;
            }

            int next = (_index + 1) % _positions.Length;
            _moved += Time.deltaTime / moveTime;
            if (_moved >= 1f)
            {
                transform.position = ToScreen(_positions[next]);
                _index = next;
                _moved = 0f;
                _waited = 0f;
            }
            else
            {
                transform.position = Vector3.Lerp(ToScreen(_positions[_index]), ToScreen(_positions[next]), _moved);
            }
        }

        private static Vector3 ToScreen(Vector3 viewport)
        {
            return new Vector3(viewport.x * Screen.width, viewport.y * Screen.height, viewport.z);
        }
    }
}
