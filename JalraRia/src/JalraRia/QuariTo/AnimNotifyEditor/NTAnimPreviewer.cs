/*
 * Drives the native preview viewport client behind the shared previewer base. The flag and time
 * setters record the value in BaseAnimPreviewer and then push it to the client through Module1,
 * while most getters read the client instead of the base. The mesh, set and sequence setters
 * unwrap the wrapper types to native pointers and pass null to clear. Playback commands follow the
 * same base-then-client order, and Refresh stops the base once the client has stopped on its own.
 * The client pointer is borrowed and never freed here.
 */
using System;
using JalraRia.SybeRel.AnimNotifyEditor;
using static Module1;

namespace JalraRia.QuariTo.AnimNotifyEditor
{
    internal class NTAnimPreviewer : BaseAnimPreviewer
    {
        unsafe private NTAnimPreviewViewportClient* m_previewViewportClient;

        unsafe public NTAnimPreviewer( NTAnimPreviewViewportClient* previewViewportClient )
        {
            m_previewViewportClient = previewViewportClient;
        }

        public override unsafe bool LockCameraToMesh
        {
            get
            {
                // The native flag is an integer, and only exactly 1 reads as true; the setters
                // send 1 or 0.
                return ( NTAnimPreviewViewportClient_LockCameraToMesh( m_previewViewportClient ) == 1 );
            }
            set
            {
                base.LockCameraToMesh = value;
                NTAnimPreviewViewportClient_SetLockCameraToMesh( m_previewViewportClient, ( uint )( value ? 1 : 0 ) );
            }
        }

        public override unsafe bool LoopPlayback
        {
            get
            {
                return ( NTAnimPreviewViewportClient_LoopPlayback( m_previewViewportClient ) == 1 );
            }
            set
            {
                base.LoopPlayback = value;
                NTAnimPreviewViewportClient_SetLoopPlayback( m_previewViewportClient, ( uint )( value ? 1 : 0 ) );
            }
        }

        public override unsafe bool ShowFloor
        {
            get
            {
                return ( NTAnimPreviewViewportClient_ShowFloor( m_previewViewportClient ) == 1 );
            }
            set
            {
                base.ShowFloor = value;
                NTAnimPreviewViewportClient_SetShowFloor( m_previewViewportClient, ( uint )( value ? 1 : 0 ) );
            }
        }

        public override unsafe bool ShowParticles
        {
            get
            {
                // No native getter is called here, so this reports what the base last stored
                // rather than the client's state.
                return base.ShowParticles;
            }
            set
            {
                base.ShowParticles = value;
                NTAnimPreviewViewportClient_SetShowParticles( m_previewViewportClient, ( uint )( value ? 1 : 0 ) );
            }
        }

        public override unsafe float StartTime
        {
            get
            {
                return NTAnimPreviewViewportClient_GetStartTime( m_previewViewportClient );
            }
            set
            {
                base.StartTime = value;
                NTAnimPreviewViewportClient_SetStartTime( m_previewViewportClient, value );
            }
        }

        public override unsafe float CurrentTime
        {
            get
            {
                return NTAnimPreviewViewportClient_GetCurrentTime( m_previewViewportClient );
            }
            set
            {
                base.CurrentTime = value;
                NTAnimPreviewViewportClient_SetCurrentTime( m_previewViewportClient, value );
                base.CurrentTime = value;
            }
        }

        /// <summary>
        /// Reads and writes the position straight in the native client at byte offset 20, so it
        /// depends on that native layout staying the same.
        /// </summary>
        public override unsafe Vector3d CameraPosition
        {
            get
            {
                FVector* position = ( FVector* )( ( byte* )m_previewViewportClient + 20 );
                return new Vector3d { X = position->X, Y = position->Y, Z = position->Z };
            }
            set
            {
                // Writes through FVector_Init at the same offset the getter reads.
                FVector_Init( ( FVector* )( ( byte* )m_previewViewportClient + 20 ), value.X, value.Y, value.Z );
            }
        }

        /// <summary>
        /// The camera's pitch, yaw and roll in the native client.
        /// </summary>
        public override unsafe Vector3d CameraRotation
        {
            get
            {
                FRotator* rotation = &m_previewViewportClient->ViewRotation;
                return new Vector3d { X = rotation->Pitch, Y = rotation->Yaw, Z = rotation->Roll };
            }
            set
            {
                // The int casts drop the fraction toward zero: 10.7 becomes 10 and -10.7 becomes
                // -10, so reading the value back may not give what was set.
                m_previewViewportClient->ViewRotation = new FRotator { Pitch = ( int )value.X, Yaw = ( int )value.Y, Roll = ( int )value.Z };
            }
        }

        public override unsafe void SetMesh( ISkeletalMesh mesh )
        {
            // The base stores the wrapper first; the client then gets the unwrapped native mesh,
            // or null to clear it.
            base.SetMesh( mesh );

            if ( mesh == null )
            {
                NTAnimPreviewViewportClient_SetMesh( m_previewViewportClient, null );
            }
            else
            {
                // A non-null mesh has to be an NTSkeletalMesh; the cast throws for any other
                // implementation.
                NTSkeletalMesh actualSkelMesh = ( NTSkeletalMesh )mesh;
                NTAnimPreviewViewportClient_SetMesh( m_previewViewportClient, actualSkelMesh.GetActualMesh() );
            }
        }

        public override unsafe void SetExtraMesh( ISkeletalMesh mesh )
        {
            // Same pattern as SetMesh, for the client's second mesh slot.
            base.SetExtraMesh( mesh );

            if ( mesh == null )
            {
                NTAnimPreviewViewportClient_SetExtraMesh( m_previewViewportClient, null );
            }
            else
            {
                NTSkeletalMesh actualSkelMesh = ( NTSkeletalMesh )mesh;
                NTAnimPreviewViewportClient_SetExtraMesh( m_previewViewportClient, actualSkelMesh.GetActualMesh() );
            }
        }

        public override unsafe void SetAnimSet( IAnimSet animSet )
        {
            // Base first, then the client, as in SetMesh; a non-null set has to be an NTAnimSet.
            base.SetAnimSet( animSet );

            if ( animSet == null )
            {
                NTAnimPreviewViewportClient_SetAnimSet( m_previewViewportClient, null );
            }
            else
            {
                NTAnimSet actualAnimSet = ( NTAnimSet )animSet;
                NTAnimPreviewViewportClient_SetAnimSet( m_previewViewportClient, actualAnimSet.GetActualAnimSet() );
            }
        }

        public override unsafe void SetAnimSequence( IAnimSequence animSequence )
        {
            // Same order for the sequence; a non-null one has to be an NTAnimSequence.
            base.SetAnimSequence( animSequence );

            if ( animSequence == null )
            {
                NTAnimPreviewViewportClient_SetAnimSequence( m_previewViewportClient, null );
            }
            else
            {
                NTAnimSequence actualAnimSequence = ( NTAnimSequence )animSequence;
                NTAnimPreviewViewportClient_SetAnimSequence( m_previewViewportClient, actualAnimSequence.GetActualAnimSequence() );
            }
        }

        public override unsafe void Play()
        {
            // Every command here updates the base before the client.
            base.Play();

            NTAnimPreviewViewportClient_Play( m_previewViewportClient );
        }

        public override unsafe void Pause()
        {
            base.Pause();

            NTAnimPreviewViewportClient_Pause( m_previewViewportClient );
        }

        public override unsafe void Stop()
        {
            base.Stop();

            NTAnimPreviewViewportClient_Stop( m_previewViewportClient );
        }

        /// <summary>
        /// Keeps the base in step with the client. When the base still reports playing but the
        /// client's IsPlaying returns 0, Stop runs, which also sends the stop to the client.
        /// </summary>
        protected override unsafe void Refresh()
        {
            base.Refresh();

            if ( IsPlaying && NTAnimPreviewViewportClient_IsPlaying( m_previewViewportClient ) == 0 )
            {
                Stop();
            }
        }
    
        /// <summary>
        /// Keys pressed in the preview viewport play it as the editor's own keys do: the space bar
        /// plays or stops, Home goes back to the start.
        /// </summary>
        public void OnPreviewViewportKeyPressed( FName key )
        {
            // The key's name text is compared without regard to case, so any casing of SpaceBar or
            // Home matches.
            if ( String.Equals( key.ToString(), "SpaceBar", StringComparison.OrdinalIgnoreCase ) )
            {
                if ( IsPlaying )
                {
                    Stop();
                }
                else
                {
                    Play();
                }
            }
            else if ( String.Equals( key.ToString(), "Home", StringComparison.OrdinalIgnoreCase ) )
            {
                // Both times go back to zero through the setters, so the base and the client
                // agree; the playback state is left as it was.
                CurrentTime = 0.0f;
                StartTime = 0.0f;
            }
        }
    }
}
