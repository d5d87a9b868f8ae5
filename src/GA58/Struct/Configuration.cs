/*
 * Holds a connection flag and the visibility of three panels as bindable state. Each setter stores
 * the value and then raises PropertyChanged with the property's name, even when the value is
 * unchanged.
 */
using System.ComponentModel;
using System.Threading;
using System.Windows;

namespace Norremex.GA58.Struct
{
    class Configuration : INotifyPropertyChanged
    {
        private PropertyChangedEventHandler _handler;
        /// <summary>
        /// Adds and removes handlers without a lock. Each loop combines a snapshot of _handler with
        /// the change and swaps it in only if _handler still equals that snapshot; otherwise it
        /// retries with the fresh value, so concurrent subscriptions are not lost.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged { add { PropertyChangedEventHandler handler = _handler; PropertyChangedEventHandler newHandler, seen; do { seen = handler; newHandler = (PropertyChangedEventHandler)System.Delegate.Combine(seen, value); } while ((handler = Interlocked.CompareExchange(ref _handler, newHandler, seen)) != seen); } remove { PropertyChangedEventHandler handler = _handler; PropertyChangedEventHandler newHandler, seen; do { seen = handler; newHandler = (PropertyChangedEventHandler)System.Delegate.Remove(seen, value); } while ((handler = Interlocked.CompareExchange(ref _handler, newHandler, seen)) != seen); } }


        private bool onConnected;

        // show
        private Visibility searchingPanelVisibility;
        private Visibility fwVersionPanelVisibility;
        private Visibility updatingPanelVisibility;

        /// <summary>
        /// The event is raised after the field is written, so handlers that read the property see
        /// the new value.
        /// </summary>
        public bool OnConnected { get { return onConnected; } set { onConnected = value; _handler?.Invoke(this, new PropertyChangedEventArgs("OnConnected")); } }

        public Visibility SearchingPanelVisibility              { get { return searchingPanelVisibility;        }   set { searchingPanelVisibility = value;     _handler?.Invoke(this, new PropertyChangedEventArgs("SearchingPanelVisibility")); } }
        public Visibility FwVersionPanelVisibility              { get { return fwVersionPanelVisibility;        }   set { fwVersionPanelVisibility = value;     _handler?.Invoke(this, new PropertyChangedEventArgs("FwVersionPanelVisibility")); } }
        public Visibility UpdatingPanelVisibility               { get { return updatingPanelVisibility;         }   set { updatingPanelVisibility = value;      _handler?.Invoke(this, new PropertyChangedEventArgs("UpdatingPanelVisibility")); } }

        /// <summary>
        /// Writes fields directly, so no notifications are raised. The object starts disconnected,
        /// with the searching and updating panels shown and the version panel collapsed.
        /// </summary>
        public Configuration()
        {
            this.onConnected                    = false;

            this.searchingPanelVisibility       = Visibility.Visible;
            this.fwVersionPanelVisibility       = Visibility.Collapsed;
            this.updatingPanelVisibility        = Visibility.Visible;
        }
    }
}
