/*
 * Exposes the selected camera of a native camera edit mode to the managed camera editor. Each
 * property and method is a single call into a native function, passing the stored owner pointer.
 * Flags come back as integers and become bools through a comparison with 1. Control-point edits
 * and the scrub position act on whatever the native side has selected at the time of the call.
 * Because nothing is stored here apart from the owner pointer, reading a property after a create,
 * add or delete call shows the native state at that moment.
 */
using System.Windows;
using System.Windows.Interop;
using JalraRia.SybeRel.CameraEditor;
using static Module1;

namespace JalraRia.QuariTo.CameraEditor
{
    /// <summary>
    /// Routes every call to the native camera mode for whichever camera is currently selected.
    /// Results change with the selection and are not cached.
    /// </summary>
    internal class NTCamMappableProxy : ICamMappableProxy
    {
        /// <summary>
        /// Passed unchanged to every native call, with no null check on this side, and never
        /// released by this class.
        /// </summary>
        private unsafe FNTEdModeCamera* m_owner;

        unsafe public NTCamMappableProxy( FNTEdModeCamera* owner )
        {
            m_owner = owner;
        }

        #region ICamMappableProxy Members

        /// <summary>
        /// Native results are compared with 1, so only exactly 1 counts as true.
        /// </summary>
        public virtual unsafe bool IsValid
        {
            get
            {
                return FNTEdModeCamera_IsSelectedCamValid( m_owner ) == 1;
            }
        }

        public virtual unsafe bool IsStaticCamera
        {
            get
            {
                // The static and spline-based checks are separate native queries, and nothing here
                // makes them exclusive of each other.
                return FNTEdModeCamera_IsSelectedCamStaticType( m_owner ) == 1;
            }
        }

        public virtual unsafe bool IsSplineBasedCamera
        {
            get
            {
                return FNTEdModeCamera_IsSelectedCamSplineBasedType( m_owner ) == 1;
            }
        }

        public virtual unsafe bool IsAutoUpdatingControlPoint
        {
            get
            {
                return FNTEdModeCamera_IsSelectedCamAutoUpdatingControlPoint( m_owner ) == 1;
            }
            set
            {
                // The bool goes to the native side as it is, while reading it back goes through
                // the getter's comparison with 1.
                FNTEdModeCamera_SetAutoUpdateControlPoint( m_owner, value );
            }
        }

        /// <summary>
        /// Empty when no camera is selected.
        /// </summary>
        public virtual unsafe string Name
        {
            get
            {
                // The string(char*) constructor copies characters up to the terminating null
                // character, so the returned string does not depend on the native buffer
                // afterwards.
                return new string( FNTEdModeCamera_GetSelectedCamName( m_owner ) );
            }
        }

        public virtual unsafe int NumControlPoints
        {
            get
            {
                return FNTEdModeCamera_GetSelectedCamNumControlPoints( m_owner );
            }
        }

        /// <summary>
        /// Holds an index into the selected camera's control points. The valid range is decided
        /// natively against NumControlPoints.
        /// </summary>
        public virtual unsafe int CurrentControlPoint
        {
            get
            {
                return FNTEdModeCamera_GetSelectedCamCurrCtrlPt( m_owner );
            }
            set
            {
                // No range check is made here; the index goes straight to the native side.
                FNTEdModeCamera_SetSelectedCamCurrCtrlPt( m_owner, value );
            }
        }

        public virtual unsafe double ScrubProgress
        {
            get
            {
                return FNTEdModeCamera_GetSelectedCamScrubProgress( m_owner );
            }
            set
            {
                // Passed through without clamping, so any range applies only on the native side.
                FNTEdModeCamera_SetSelectedCamScrubProgress( m_owner, value );
            }
        }

        public virtual unsafe void AddControlPoint()
        {
            // Returns nothing. NumControlPoints, read again afterwards, shows the new count
            // because no count is held here.
            FNTEdModeCamera_AddControlPointToSelectedCam( m_owner );
        }

        public virtual unsafe void UpdateControlPoint()
        {
            FNTEdModeCamera_UpdateCurrCtrlPtOnSelectedCam( m_owner );
        }

        /// <summary>
        /// Acts on CurrentControlPoint, so set that first to choose which point is removed.
        /// </summary>
        public virtual unsafe void RemoveCurrentControlPoint()
        {
            FNTEdModeCamera_RemoveCurrCtrlPtFromSelectedCam( m_owner );
        }

        public virtual unsafe void UpdateStaticCamera()
        {
            FNTEdModeCamera_UpdateSelectedStaticCam( m_owner );
        }

        public virtual unsafe void CreateNewStaticCamera()
        {
            // None of the create methods returns the new camera, so callers see it only through
            // the properties, which follow the native selection.
            FNTEdModeCamera_CreateNewStaticCamera( m_owner );
        }

        public virtual unsafe void CreateNewFullyGuidedCamera()
        {
            FNTEdModeCamera_CreateNewFullyGuidedCamera( m_owner );
        }

        public virtual unsafe void CreateNewGuidedMovementLockedPoiCamera()
        {
            FNTEdModeCamera_CreateNewGuidedMovementLockedPoiCamera( m_owner );
        }

        public virtual unsafe void DeleteCamera()
        {
            // Acts on the current selection. Properties read afterwards describe whatever the
            // native side has selected then.
            FNTEdModeCamera_DeleteSelectedCamera( m_owner );
        }

        public virtual unsafe void RefreshRemotePropagation()
        {
            FNTEdModeCamera_RefreshRemotePropagation( m_owner );
        }

        #endregion
    }
}
