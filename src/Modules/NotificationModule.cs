/*
 * Keeps the player's pending notifications as a list in shared state. Entries are appended at the
 * end, read from the front and removed by index.
 */
using System.Collections.Generic;
using DraviBex.SharedLogic.States;
using DraviBex.FencingSerialization;

namespace DraviBex.SharedLogic.Modules
{
    public class NotificationModule
    {
        private SharedLogicCore _sharedLogicCore;

        public NotificationModule(SharedLogicCore sharedLogicCore)
        {
            _sharedLogicCore = sharedLogicCore;
        }

        internal void AddNotification(NotificationContainer notification)
        {
            _sharedLogicCore.State.ActiveNotifications.Add(notification);
        }

        public List<NotificationContainer> GetNotifications()
        {
            // Returns the state list itself, so a caller's changes alter the stored notifications.
            return _sharedLogicCore.State.ActiveNotifications;
        }

        public NotificationContainer GetNotification()
        {
            if (_sharedLogicCore.State.ActiveNotifications.Count > 0)
            {
                var notification = _sharedLogicCore.State.ActiveNotifications[0];
                // Returns FencingSerializer.Clone of the oldest entry rather than the list
                // element; returns null when the list is empty.
                return FencingSerializer.Clone(notification);
            }

            return null;
        }

        internal void RemoveNotification(int index)
        {
            // Does nothing on an empty list. An index outside the list makes the indexer throw.
            if(_sharedLogicCore.State.ActiveNotifications.Count == 0) return;

            _sharedLogicCore.State.ActiveNotifications.Remove(_sharedLogicCore.State.ActiveNotifications[index]);
            // If more than 10 entries remain after the removal, the whole list is cleared.
            if(_sharedLogicCore.State.ActiveNotifications.Count > 10) // clear just in case
            {
                _sharedLogicCore.State.ActiveNotifications.Clear();
            }
        }
    }
}
