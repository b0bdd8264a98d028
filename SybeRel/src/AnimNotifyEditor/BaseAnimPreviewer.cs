using System;
using System.Linq;
using System.Windows.Media.Media3D;
using System.ComponentModel;
using System.Windows.Threading;

namespace JalraRia.SybeRel.AnimNotifyEditor
{
    /// <summary>
    /// Abstract base class to handle animation previewing, wraps up some of 
    /// the logic related to the RefreshTimer. This allows individual rendering
    /// technologies to focus on their interpretation of the animation logic.
    /// </summary>
    public abstract class BaseAnimPreviewer : IAnimPreviewer, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// These delegates are settable properties rather than events, so assigning one replaces
        /// any handler already set, and null means nobody is notified.
        /// </summary>
        public delegate void RefreshedEventHandler();
        public delegate void CurrentTimeChangedHandler(float currentTime);
        public delegate void StoppedEventHandler();

        /// <summary>
        /// Event handler for when the animation is stopped.
        /// </summary>
        public StoppedEventHandler Stopped { get; set; }

        /// <summary>
        /// Event handler for when the preview is refreshed.
        /// </summary>
        public RefreshedEventHandler Refreshed { get; set; }

        /// <summary>
        /// Event handler for when the current time updates.
        /// </summary>
        public CurrentTimeChangedHandler CurrentTimeChanged { get; set; }

        /// <summary>
        /// Backing field for RefreshTimer.
        /// </summary>
        private DispatcherTimer refreshTimer;

        /// <summary>
        /// Timer for updating the animation preview.
        /// </summary>
        private DispatcherTimer RefreshTimer
        {
            get
            {
                if (null == refreshTimer)
                {
                    // The timer is created on first use, so a previewer that is never played never
                    // allocates one. A DispatcherTimer ticks on the dispatcher of the thread that
                    // creates it. The 17 ms interval gives about 1000 / 17 ≈ 58.8 ticks per
                    // second.
                    refreshTimer = new DispatcherTimer();
                    refreshTimer.Tick += new EventHandler(RefreshTimer_Tick);

                    // roughly 60FPS target
                    refreshTimer.Interval = new TimeSpan(0, 0, 0, 0, 17);
                }

                return refreshTimer;
            }
        }

        /// <summary>
        /// Event handler for observable properties.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Returns the current time in seconds with three decimal places,
        /// e.g. 0.000.
        /// </summary>
        public string CurrentTimeString
        {
            get
            {
                // Rounds to three decimals in the current culture, e.g. 1.23456f becomes "1.235",
                // so parsing this text back may not give the exact time.
                return CurrentTime.ToString("0.000");
            }

            set
            {
                // float.Parse uses the current culture and throws on null or non-numeric text, in
                // which case CurrentTime is not set and nothing is raised.
                CurrentTime = float.Parse(value);
                NotifyPropertyChanged("CurrentTimeString");
            }
        }

        /// <summary>
        /// Backing field for IsPlaying.
        /// </summary>
        private bool isPlaying;

        /// <summary>
        /// Backing field for LockCameraToMesh.
        /// </summary>
        private bool lockCameraToMesh;

        /// <summary>
        /// Backing field for ShowFloor.
        /// </summary>
        private bool showFloor;

        /// <summary>
        /// Backing field for ShowParticles.
        /// </summary>
        private bool showParticles;

        /// <summary>
        /// Boolean flag indicating whether the animation is currently being
        /// played back or not.
        /// </summary>
        public bool IsPlaying
        {
            get
            {
                return isPlaying;
            }

            private set
            {
                // Repeated Play or Pause calls return here, so the timer is not restarted and
                // Stopped is not raised a second time.
                if (value == isPlaying)
                {
                    return; // no change
                }

                isPlaying = value;
                // IsStopped is derived from IsPlaying, so both names are raised together to keep
                // bindings on either in step.
                NotifyPropertyChanged("IsPlaying");
                NotifyPropertyChanged("IsStopped");

                // The timer only runs while playing, so RefreshTimer_Tick and the Refreshed
                // callback are not called while paused or stopped.
                if (isPlaying)
                {
                    RefreshTimer.Start();
                }
                else
                {
                    RefreshTimer.Stop();
                }

                // be sure to raise the Stopped event after we've signalled
                // changes in the properties
                if (!isPlaying && (null != Stopped))
                {
                    Stopped();
                }
            }
        }

        /// <summary>
        /// Flag indicating whether the camera should lock onto the mesh when
        /// the mesh moves around.
        /// </summary>
        public virtual bool LockCameraToMesh
        {
            get
            {
                return lockCameraToMesh;
            }

            set
            {
                if (lockCameraToMesh == value)
                {
                    return; // no change
                }

                lockCameraToMesh = value;
                NotifyPropertyChanged("LockCameraToMesh");
            }
        }

        /// <summary>
        /// Flag indicating whether the preview floor should be shown.
        /// </summary>
        public virtual bool ShowFloor
        {
            get
            {
                return showFloor;
            }

            set
            {
                if (showFloor == value)
                {
                    return; // no change
                }

                showFloor = value;
                NotifyPropertyChanged("ShowFloor");
            }
        }

        /// <summary>
        /// Flag indicating whether particles should be shown.
        /// </summary>
        public virtual bool ShowParticles
        {
            get
            {
                return showParticles;
            }

            set
            {
                if (showParticles == value)
                {
                    return; // no change
                }

                showParticles = value;
                NotifyPropertyChanged("ShowParticles");
            }
        }

        /// <summary>
        /// Convenience property indicating whether the animation is not being
        /// currently played back or not - i.e. the opposite of IsPlaying.
        /// </summary>
        public bool IsStopped
        {
            get
            {
                return !IsPlaying;
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public BaseAnimPreviewer()
        {
        }

        /// <summary>
        /// Whether the animation preview should be played back in a loop or
        /// not.
        /// </summary>
        public virtual bool LoopPlayback
        {
            get
            {
                // hardcoded because we don't care, within this class
                // subclasses are welcome to ignore
                return false;
            }

            set
            {
                // Nothing is stored here and the getter always returns false, so looping only
                // takes effect in a subclass that overrides both accessors.
                NotifyPropertyChanged("LoopPlayback");
            }
        }

        /// <summary>
        /// Time in seconds at which the animation sequence should start from.
        /// </summary>
        public virtual float StartTime
        {
            get; set;
        }

        /// <summary>
        /// The current time in seconds along the animation sequence since the
        /// start of the animation.
        /// </summary>
        public virtual float CurrentTime
        {
            get
            {
                // The base class keeps no time: this getter always returns 0 and the setter only
                // raises notifications, so subclasses that track time override both.
                return 0f;
            }

            set
            {
                // The requested value goes to CurrentTimeChanged before the property notifications
                // are raised.
                if (null != CurrentTimeChanged)
                {
                    CurrentTimeChanged(value);
                }

                NotifyPropertyChanged("CurrentTime");
                NotifyPropertyChanged("CurrentTimeString");
            }
        }

        /// <summary>
        /// The position of the camera relative to the mesh.
        /// </summary>
        public virtual Vector3d CameraPosition
        {
            get; set;
        }

        /// <summary>
        /// The rotation of the camera relative to the mesh.
        /// </summary>
        public virtual Vector3d CameraRotation
        {
            get; set;
        }

        /// <summary>
        /// Sets the mesh to use for previewing the animation upon.
        /// </summary>
        /// <param name="mesh">Mesh to preview animation to.</param>
        public virtual void SetMesh(ISkeletalMesh mesh)
        {
        }
        
        /// <summary>
        /// Sets the extra mesh to use for previewing the animation upon.
        /// </summary>
        /// <param name="mesh">Mesh to preview animation to.</param>
        public virtual void SetExtraMesh(ISkeletalMesh mesh)
        {
        }

        /// <summary>
        /// Sets the animation set to preview.
        /// </summary>
        /// <param name="animSet">Animation set to preview.</param>
        public virtual void SetAnimSet(IAnimSet animSet)
        {
        }

        /// <summary>
        /// Sets the animation sequence to preview.
        /// </summary>
        /// <param name="animSequence">Animation sequence to preview.</param>
        public virtual void SetAnimSequence(IAnimSequence animSequence)
        {
        }

        /// <summary>
        /// Starts playing back the animation, regardless of whether the current time is
        /// within the animation sequence duration time, regardless of animation ranges.
        /// The animation will also loop if LoopPlayback is true and the current time is
        /// outside of the animation sequence range.
        /// </summary>
        public virtual void Play()
        {
            // Goes through the IsPlaying setter, which starts the timer; Play while already
            // playing does nothing.
            IsPlaying = true;
        }

        /// <summary>
        /// Pauses playback of the animation preview.
        /// </summary>
        public virtual void Pause()
        {
            // CurrentTime is left where it is. Stopped is still raised, as for Stop, so that
            // callback alone does not tell a pause from a stop.
            IsPlaying = false;
        }

        /// <summary>
        /// Stops playback of the animation preview and resets the current time to the
        /// start time. Current time may not be 0.0f if start time is not 0.0f - e.g.
        /// want to preview the last part of an animation only. Stop resets the current
        /// time to the start time of the animation.
        /// </summary>
        public virtual void Stop()
        {
            // IsPlaying is cleared first, so Stopped is raised while CurrentTime still holds the
            // old time. The reset to StartTime runs even when playback was already stopped.
            IsPlaying = false;
            CurrentTime = StartTime;
        }

        /// <summary>
        /// Event handler for the RefreshTimer. This handles looping the animation
        /// along with ensuring CurrentTime is valid, and then raising the Refreshed
        /// event.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event parameters.</param>
        private void RefreshTimer_Tick(object sender, EventArgs e)
        {
            // handle looping as necessary
            if (CurrentTime < StartTime)
            {
                CurrentTime += StartTime;
            }

            // right now we have a valid current time and can refresh the preview!
            Refresh();

            // now raise the Refreshed event and let whoever is registered know
            // about it
            if (null != Refreshed)
            {
                Refreshed();
            }
        }

        /// <summary>
        /// Update the preview to the value of CurrentTime - i.e. jog the preview.
        /// </summary>
        protected virtual void Refresh()
        {
            // Raises notifications although no value is assigned, so bindings re-read CurrentTime
            // on every tick. NotifyPropertyChanged is private, so an override that skips the base
            // call raises none of these.
            NotifyPropertyChanged("CurrentTime");
            NotifyPropertyChanged("CurrentTimeString");
        }

        /// <summary>
        /// Notify that a property has changed.
        /// </summary>
        /// <param name="propertyName">Name of the property that changed.</param>
        private void NotifyPropertyChanged(string propertyName)
        {
            // Null while nobody has subscribed; nothing is raised then.
            if (null != PropertyChanged)
            {
                PropertyChanged(this,
                                new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Dispose of everything concerning this class.
        /// </summary>
        public void Dispose()
        {
            // Going through the property creates the timer if it was never used, so refreshTimer
            // is non-null on the next line.
            RefreshTimer.Stop();
            refreshTimer.Tick -= RefreshTimer_Tick;
        }
    }
}
