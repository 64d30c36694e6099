using System;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Client.UI.BasicControls
{
    /// <summary>
    /// Horizontal pager over the main menu's sub-panels. A move reports StartMovingToItem at once
    /// and FinishMovingToItem after MoveDurationSeconds, both with the item it leaves and the
    /// item it goes to. A request while a move runs is ignored.
    /// </summary>
    public class HorizontalScatteredScrollView : MonoBehaviour
    {
        /// <summary>
        /// The item moved to one frame after Start, so its owner can still set it in its own Start.
        /// </summary>
        public int StartUpIndex;

        public event Action<int, int> StartMovingToItem;
        public event Action<int, int> FinishMovingToItem;

        private const float MoveDurationSeconds = 0.3f;

        private int _currentIndex;
        private bool _moving;

        private IEnumerator Start()
        {
            yield return null;
            if (StartUpIndex != _currentIndex)
            {
                MoveToItem(StartUpIndex);
            }
        }

        public void MoveToItem(int index)
        {
            if (!_moving)
            {
                StartCoroutine(DoMoveToItem(index));
            }
        }

        private IEnumerator DoMoveToItem(int index)
        {
            _moving = true;
            var fromIndex = _currentIndex;
            if (StartMovingToItem != null) StartMovingToItem(fromIndex, index);

            for (var time = 0f; time < MoveDurationSeconds; time += Time.deltaTime)
            {
                yield return null;
            }

            _currentIndex = index;
            _moving = false;
            if (FinishMovingToItem != null) FinishMovingToItem(fromIndex, index);
        }
    }
}
