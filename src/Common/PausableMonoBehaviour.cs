/*
 * Measures how long the app was away and exposes the result to subclasses through PausedSeconds.
 * Losing focus or pausing records the wall-clock time. Resuming from pause, or the second focus
 * gain after a loss, stores the elapsed seconds once, because whichever path clears _paused first
 * does the measuring.
 */
using System;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Common
{
    public class PausableMonoBehaviour : MonoBehaviour
    {
        private bool _paused = false;
        private int _focusCounter = 0;

        private DateTime _lastPaused;

        protected double PausedSeconds { get; set; }

        private void OnApplicationPause(bool isGamePause)
        {
            if (isGamePause)
            {
                _paused = true;
                _lastPaused = DateTime.Now;
            }
            else if (_paused)
            {
                _paused = false;
                PausedSeconds = (DateTime.Now - _lastPaused).TotalSeconds;
            }
        }

        private void OnApplicationFocus(bool isGameFocus)
        {
            if (isGameFocus)
            {
                // Losing focus resets this counter, so the first focus gain after a loss never
                // measures.
                _focusCounter++;
                if (_focusCounter >= 2 && _paused)
                {
                    _paused = false;
                    PausedSeconds = (DateTime.Now - _lastPaused).TotalSeconds;
                }
            }
            else
            {
                _paused = true;
                _lastPaused = DateTime.Now;
                _focusCounter = 0;
            }
        }
    }
}
