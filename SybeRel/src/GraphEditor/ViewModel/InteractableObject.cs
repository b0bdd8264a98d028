/*
 * Provides the shared view-model behaviour for clickable graph items: selection state, rename
 * editing and mouse command handling. Views bind to the commands, and the mouse handlers read
 * button, key and pointer state from the IInputProvider. Every selection change goes through
 * ChangeSelection, which stores IsSelected, runs the OnSelectionChanged hook and then raises
 * SelectionChanged with a flag saying whether the change replaces the current selection. While
 * IsRenaming is true, the view edits FriendlyName directly and the old name is kept so cancel and
 * submit can restore it. Subclasses supply the name storage, the backing models and the
 * transaction that commits a rename.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using JalraRia.NinjaGUI;
using JalraRia.NinjaGUI.Commands;
using JalraRia.SybeRel.GraphEditor.Model;

namespace JalraRia.SybeRel.GraphEditor.ViewModel
{
    public abstract class InteractableObject : ObservableObject, IInteractableObject
    {
        public InteractableObject(IInputProvider inputProvider)
        {
            InputProvider = inputProvider;
        }

        private bool isSelected = false;
        public bool IsSelected
        {
            get { return isSelected; }
            // Private, so outside code can change selection only through Select, Deselect or
            // ForceSelection, and each of those raises SelectionChanged.
            private set
            {
                isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        private bool isHidden = false;
        public bool IsHidden
        {
            get { return isHidden; }
            set
            {
                isHidden = value;
                OnPropertyChanged("IsHidden");
            }
        }

        public abstract string FriendlyName { get; set; }

        /// <summary>
        /// Write-only switch that can serve as a binding target: true selects this item and
        /// replaces the current selection, false deselects it.
        /// </summary>
        public bool ForceSelection
        {
            set
            {
                if (value == true)
                {
                    Select(true);
                }
                else
                {
                    Deselect();
                }
            }
        }

        private ICommand mouseDownCommand = null;
        private ICommand mouseUpCommand = null;
        private ICommand mouseMoveCommand = null;
        private ICommand mouseEnterCommand = null;
        private ICommand mouseLeaveCommand = null;
        private ICommand startRenameCommand = null;
        private ICommand submitRenameCommand = null;
        private ICommand cancelRenameCommand = null;

        private bool isRenaming = false;

        public abstract IEnumerable<IGraphObject> GraphObjectModels { get; }

        public IInputProvider InputProvider { get; private set; }
        /// <summary>
        /// Captured on a left or right press; HandleMouseUp compares the release position against
        /// it to tell a click from a drag.
        /// </summary>
        private Point MouseDownPosition;

        public ICommand MouseDownCommand
        {
            get
            {
                // Each command is created on first read and cached, so repeated reads by bindings
                // return the same instance; the other command properties below follow the same
                // pattern.
                if (mouseDownCommand == null)
                {
                    mouseDownCommand = new RelayCommand<MouseEventArgs>(HandleMouseDown);
                }

                return mouseDownCommand;
            }
        }

        public ICommand MouseUpCommand
        {
            get
            {
                if (mouseUpCommand == null)
                {
                    mouseUpCommand = new RelayCommand<MouseEventArgs>(HandleMouseUp);
                }

                return mouseUpCommand;
            }
        }

        public ICommand MouseMoveCommand
        {
            get
            {
                if (mouseMoveCommand == null)
                {
                    mouseMoveCommand = new RelayCommand<MouseEventArgs>(HandleMouseMove);
                }

                return mouseMoveCommand;
            }
        }

        public ICommand MouseEnterCommand
        {
            get
            {
                if (mouseEnterCommand == null)
                {
                    mouseEnterCommand = new RelayCommand<MouseEventArgs>(HandleMouseEnter);
                }

                return mouseEnterCommand;
            }
        }

        public ICommand MouseLeaveCommand
        {
            get
            {
                if (mouseLeaveCommand == null)
                {
                    mouseLeaveCommand = new RelayCommand<MouseEventArgs>(HandleMouseLeave);
                }

                return mouseLeaveCommand;
            }
        }

        public ICommand StartRenameCommand
        {
            get
            {
                if (startRenameCommand == null)
                {
                    startRenameCommand = new RelayCommand(StartRename);
                }

                return startRenameCommand;
            }
        }

        public ICommand SubmitRenameCommand
        {
            get
            {
                if (submitRenameCommand == null)
                {
                    submitRenameCommand = new RelayCommand(SubmitRename);
                }

                return submitRenameCommand;
            }
        }

        public ICommand CancelRenameCommand
        {
            get
            {
                if (cancelRenameCommand == null)
                {
                    cancelRenameCommand = new RelayCommand(CancelRename);
                }

                return cancelRenameCommand;
            }
        }

        public bool IsRenaming 
        { 
            get { return isRenaming; } 
            private set 
            { 
                isRenaming = value;
                OnPropertyChanged("IsRenaming");
                // The hook runs after the property notification, with isRenaming already holding
                // the new value.
                OnRenamingChanged(value);
            }
        }

        protected virtual void OnRenamingChanged(bool newValue)
        {
            // Do nothing
        }

        /// <summary>
        /// Set when a rename starts, then read back by both cancel and submit.
        /// </summary>
        private string PreviousFriendlyName { get; set; }

        private void CancelRename()
        {
            // Throws away whatever was typed during the edit by writing the saved name back.
            FriendlyName = PreviousFriendlyName;
            IsRenaming = false;
        }

        private void StartRename()
        {
            // The current name must be saved before IsRenaming turns on, because the view edits
            // FriendlyName directly from then on.
            PreviousFriendlyName = FriendlyName;
            Select(true);
            IsRenaming = true;
        }

        private void SubmitRename()
        {
            IsRenaming = false;
            // The typed name is read out and the old name put back, so the model keeps its old
            // name until ExecuteRenameTransaction applies the change. For example, old "A" edited
            // to "B" leaves FriendlyName as "A" and passes "B" to the transaction.
            string newFriendlyName = FriendlyName;
            FriendlyName = PreviousFriendlyName;

            ExecuteRenameTransaction(newFriendlyName);
        }

        protected abstract void ExecuteRenameTransaction(string newFriendlyName);

        protected virtual void OnFriendlyNameChanged()
        {
            OnPropertyChanged("FriendlyName");
            FriendlyNameChanged(this, FriendlyName);
        }

        /// <summary>
        /// Both events start with an empty handler, so raising them needs no null check.
        /// </summary>
        public event InteractableSelectionChangedHandler SelectionChanged = (IInteractableObject d, bool e, bool n) => { };
        public event Action<IInteractableObject, string> FriendlyNameChanged = (IInteractableObject d, string e) => { };

        public void Deselect()
        {
            ChangeSelection(false, false);
        }

        public void Select(bool replacesSelection)
        {
            ChangeSelection(true, replacesSelection);
        }

        private void ChangeSelection(bool newSelectionStatus, bool replacesSelection)
        {
            IsSelected = newSelectionStatus;
            // The subclass hook runs before external SelectionChanged listeners are told.
            OnSelectionChanged();
            SelectionChanged(this, newSelectionStatus, replacesSelection);
        }

        protected virtual void OnSelectionChanged()
        {
            // Losing selection in the middle of a rename commits the typed name rather than
            // discarding it.
            if (!IsSelected && IsRenaming)
            {
                SubmitRenameCommand.Execute(null);
            }
        }

        protected virtual void HandleMouseDown(MouseEventArgs mouseArgs)
        {
            // Presses with neither the left nor the right button held are ignored and the event is
            // left unhandled.
            if (!InputProvider.IsLeftButtonPressed() && 
                !InputProvider.IsRightButtonPressed())
            {
                return;
            }

            MouseDownPosition = InputProvider.GetMousePosition();

            if (InputProvider.IsLeftButtonPressed())
            {
                // A left press with Ctrl held changes nothing here; the toggle happens in
                // HandleMouseUp if the pointer has not moved.
                if (!InputProvider.IsKeyPressed(Key.LeftCtrl, Key.RightCtrl))
                {
                    ChangeSelection(true, true);
                }
            }
            else
            {
                // A right press adds this item to the selection without clearing the others.
                ChangeSelection(true, false);
            }

            mouseArgs.Handled = true;
        }

        protected virtual void HandleMouseUp(MouseEventArgs mouseArgs)
        {
            // Toggles only when Ctrl is held and the release point exactly equals the press point.
            // A press at (10,10) released at (10,11) counts as a drag and returns with the event
            // unhandled.
            if (InputProvider.GetMousePosition() != MouseDownPosition ||
                !InputProvider.IsKeyPressed(Key.LeftCtrl, Key.RightCtrl))
            {
                return;
            }

            ChangeSelection(!IsSelected, false);
            mouseArgs.Handled = true;
        }

        /// <summary>
        /// Empty hook for subclasses to override.
        /// </summary>
        protected virtual void HandleMouseMove(MouseEventArgs mouseArgs)
        {
        }

        protected virtual void HandleMouseEnter(MouseEventArgs mouseArgs)
        {
            // Marked handled so the event goes no further; NodeViewModel adds its own
            // notifications on top of this.
            mouseArgs.Handled = true;
        }

        protected virtual void HandleMouseLeave(MouseEventArgs mouseArgs)
        {
            mouseArgs.Handled = true;
        }
    }
}
