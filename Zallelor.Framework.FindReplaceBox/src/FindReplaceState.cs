/*
 * Holds find/replace settings in static fields shared by every caller, and lets listeners
 * subscribe to two events. Six properties (dialog X and Y, search text, replace text, action and
 * direction) raise FindReplaceStateChanged only when the assigned value differs, and the rest
 * store silently. NotifyResetState only raises ResetStateRequested and changes no field itself.
 * Handlers run synchronously on the thread that sets the property.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;

namespace Zallelor.Framework.FindReplaceBox
{
    public static class FindReplaceState
    {
        private static event EventHandler _findReplaceStateChanged;

        public static event EventHandler FindReplaceStateChanged
        {
            // Synchronized on a static accessor locks on the type, so concurrent subscribes and
            // unsubscribes don't lose each other's handlers.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _findReplaceStateChanged += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _findReplaceStateChanged -= value; }
        }

        /// <summary>
        /// Uses the same locked add and remove pattern as the state-change event, and is raised
        /// only by NotifyResetState.
        /// </summary>
        private static event EventHandler _resetStateRequested;

        public static event EventHandler ResetStateRequested
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _resetStateRequested += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _resetStateRequested -= value; }
        }

        /// <summary>
        /// These are plain flags with no change notification.
        /// </summary>
        public static bool UserEndedFindReplace { get; set; }

        public static bool IsFirstShow { get; set; }

        public static void NotifyResetState()
        {
            // Copying to a local first means that a handler removed on another thread between the
            // check and the call can't cause a null dereference; the sender is a fresh object, not
            // this class.
            EventHandler handler = _resetStateRequested;

            if (handler != null)
            {
                handler(new Object(), EventArgs.Empty);
            }
        }

        #region Public properties

        /// <summary>
        /// Initial capacity is 25 with a growth factor of 1; the capacity doesn't cap the queue,
        /// which grows as terms are enqueued.
        /// </summary>
        private static Queue _searchTerms = new Queue(25, 1f);

        public static Queue SearchTerms
        {
            get { return _searchTerms; }
            // Replacing the queue raises no change event, and null is stored as is.
            set { _searchTerms = value; }
        }

        private static Queue _replaceTerms = new Queue(25, 1f);

        public static Queue ReplaceTerms
        {
            get { return _replaceTerms; }
            set { _replaceTerms = value; }
        }

        private static bool _useSpecialSearch = false;

        public static bool UseSpecialSearch
        {
            get { return _useSpecialSearch; }
            set { _useSpecialSearch = value; }
        }

        private static FindReplaceSpecialSearch _specialSearch = FindReplaceSpecialSearch.RegularExpressions;

        public static FindReplaceSpecialSearch SpecialSearch
        {
            get { return _specialSearch; }
            set { _specialSearch = value; }
        }

        private static bool _matchCase = false;

        public static bool MatchCase
        {
            get { return _matchCase; }
            set { _matchCase = value; }
        }

        private static bool _shouldProcessAll = false;

        public static bool ShouldProcessAll
        {
            get { return _shouldProcessAll; }
            set { _shouldProcessAll = value; }
        }

        #endregion

        /// <summary>
        /// Called only from the six change-checking setters after the field is updated, so handlers
        /// read the new value.
        /// </summary>
        private static void NotifyFindReplaceStateChanged()
        {
            EventHandler handler = _findReplaceStateChanged;

            if (handler != null)
            {
                handler(new Object(), EventArgs.Empty);
            }
        }

        #region Private state

        /// <summary>
        /// Defaults to CurrentSelection, the zero member; setting it raises no event.
        /// </summary>
        private static FindReplaceLookIn _lookIn;

        public static FindReplaceLookIn LookIn
        {
            get { return _lookIn; }
            set { _lookIn = value; }
        }

        private static int? _dialogLocationX = null;

        public static int? DialogLocationX
        {
            get { return _dialogLocationX; }
            set
            {
                // Nullable comparison treats null to null as unchanged and null to 0 as a change,
                // so the first real coordinate always notifies.
                if (_dialogLocationX != value)
                {
                    _dialogLocationX = value;
                    NotifyFindReplaceStateChanged();
                }
            }
        }

        private static int? _dialogLocationY = null;

        public static int? DialogLocationY
        {
            get { return _dialogLocationY; }
            set
            {
                if (_dialogLocationY != value)
                {
                    _dialogLocationY = value;
                    NotifyFindReplaceStateChanged();
                }
            }
        }

        private static string _searchText;

        public static string SearchText
        {
            get { return _searchText; }
            set
            {
                // String inequality compares contents, so reassigning equal text raises nothing.
                if (_searchText != value)
                {
                    _searchText = value;
                    NotifyFindReplaceStateChanged();
                }
            }
        }
        private static string _replaceText;

        public static string ReplaceText
        {
            get { return _replaceText; }
            set
            {
                if (_replaceText != value)
                {
                    _replaceText = value;
                    NotifyFindReplaceStateChanged();
                }
            }
        }

        /// <summary>
        /// Starts as Find, the zero member, not None.
        /// </summary>
        private static FindReplaceAction _findReplaceAction;

        public static FindReplaceAction FindReplaceAction
        {
            get { return _findReplaceAction; }
            set
            {
                if (_findReplaceAction != value)
                {
                    _findReplaceAction = value;
                    NotifyFindReplaceStateChanged();
                }
            }
        }

        /// <summary>
        /// Starts as Down, the zero member.
        /// </summary>
        private static FindReplaceDirection _findReplaceDirection;

        public static FindReplaceDirection FindReplaceDirection
        {
            get { return _findReplaceDirection; }
            set
            {
                if (_findReplaceDirection != value)
                {
                    _findReplaceDirection = value;
                    NotifyFindReplaceStateChanged();
                }
            }
        }

        #endregion
    }
}
