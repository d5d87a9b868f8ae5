/*
 * Bindable progress state for an update: free text in OnUpdating, an UpdateState, a status text
 * and a percentage. Each setter raises PropertyChanged with its property's name.
 */
using System;
using System.Threading;
using System.ComponentModel;
using System.Windows;
using Norremex.Communication;

namespace Norremex.GA58.Struct
{
    public class UpdateInfo : INotifyPropertyChanged
    {
        private PropertyChangedEventHandler _handler;
        /// <summary>
        /// Uses the same lock-free compare-exchange add and remove loop as Configuration's event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged { add { PropertyChangedEventHandler handler = _handler; PropertyChangedEventHandler newHandler, seen; do { seen = handler; newHandler = (PropertyChangedEventHandler)System.Delegate.Combine(seen, value); } while ((handler = Interlocked.CompareExchange(ref _handler, newHandler, seen)) != seen); } remove { PropertyChangedEventHandler handler = _handler; PropertyChangedEventHandler newHandler, seen; do { seen = handler; newHandler = (PropertyChangedEventHandler)System.Delegate.Remove(seen, value); } while ((handler = Interlocked.CompareExchange(ref _handler, newHandler, seen)) != seen); } }

        private string onUpdating;
        private UpdateState     updateState;
        private string          stateText;
        private int             statePercent;

        public string OnUpdating { get { return onUpdating; } set { onUpdating = value; _handler?.Invoke(this, new PropertyChangedEventArgs("OnUpdating")); } }
        public UpdateState UpdateState { get { return updateState; } set { updateState = value; _handler?.Invoke(this, new PropertyChangedEventArgs("UpdateState")); } }
        public string StateText { get { return stateText; } set { stateText = value; _handler?.Invoke(this, new PropertyChangedEventArgs("StateText")); } }
        public int StatePercent { get { return statePercent; } set { statePercent = value; _handler?.Invoke(this, new PropertyChangedEventArgs("StatePercent")); } }

        public UpdateInfo()
        {
            // UpdateState goes through its property and raises an event, but no handler can be
            // attached yet. The other fields are set directly, and onUpdating starts as null.
            this.UpdateState        = UpdateState.Init;
            stateText               = "";
            statePercent            = 0;
        }

        /// <summary>
        /// Uses the property setters, so each of the three values raises its own notification and
        /// bound UI returns to Init, empty text and 0%. OnUpdating is left as it is.
        /// </summary>
        public void Clear()
        {
            this.UpdateState        = UpdateState.Init;
            this.StateText          = "";
            this.StatePercent       = 0;
        }
    }
}
