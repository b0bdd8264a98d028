namespace JalraRia.SybeRel.CameraEditor
{
	/// <summary>
	/// The camera selected in the editor's camera mode, as the camera editor reads and edits it.
	/// </summary>
	public interface ICamMappableProxy
	{
		bool IsValid { get; }
		bool IsStaticCamera { get; }
		bool IsSplineBasedCamera { get; }
		bool IsAutoUpdatingControlPoint { get; set; }
		string Name { get; }

		int NumControlPoints { get; }
		/// <summary>
		/// -1 when no control point is selected.
		/// </summary>
		int CurrentControlPoint { get; set; }
		/// <summary>
		/// 0 to 1 along the spline.
		/// </summary>
		double ScrubProgress { get; set; }

		void AddControlPoint();
		void UpdateControlPoint();
		void RemoveCurrentControlPoint();
		void UpdateStaticCamera();
		void CreateNewStaticCamera();
		void CreateNewFullyGuidedCamera();
		void CreateNewGuidedMovementLockedPoiCamera();
		void DeleteCamera();
		void RefreshRemotePropagation();
	}
}
