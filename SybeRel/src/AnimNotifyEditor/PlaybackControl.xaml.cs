/*
 * Lets XAML bindings read and drive playback of an optional BaseAnimPreviewer. IsPlaying,
 * IsStopped and IsLoopingPlayback forward to the previewer and fall back to not playing, stopped
 * and not looping when none is assigned. The loop region values are kept here and only raise
 * change notifications. The previewer's state can change outside these setters, so
 * RefreshPlaybackState re-raises IsPlaying and IsStopped. It runs after the play/pause button and
 * each time the assigned previewer raises Stopped.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace JalraRia.SybeRel.AnimNotifyEditor
{
    /// <summary>
    /// Interaction logic for PlaybackControl.xaml
    /// </summary>
    public partial class PlaybackControl : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        BaseAnimPreviewer animPreviewer;
        /// <summary>
        /// Assigning a previewer raises no change notification itself, so bound IsPlaying and
        /// IsStopped values keep their old state until RefreshPlaybackState or one of the setters
        /// runs.
        /// </summary>
        public BaseAnimPreviewer AnimPreviewer 
        {
            get { return animPreviewer; }
            set 
            { 
                if (null != animPreviewer)
                {
                    animPreviewer.Stopped -= RefreshPlaybackState;
                }
                animPreviewer = value;
                if (null != animPreviewer)
                {
                    // Lets playback that stops by itself refresh bindings on IsPlaying and
                    // IsStopped through RefreshPlaybackState. Assigning a new previewer detaches
                    // this handler from the previous one first.
                    animPreviewer.Stopped += RefreshPlaybackState;
                }

            }
        }

        public bool IsPlaying
        {
            get
            {
                if (null == AnimPreviewer)
                {
                    return false;
                }

                return AnimPreviewer.IsPlaying;
            }

            set
            {
                if (null == AnimPreviewer)
                {
                    return;
                }

                // Play is called only from the stopped state and Stop only while playing, so
                // setting the state it already has makes no call on the previewer.
                if (value == true
                    && AnimPreviewer.IsStopped)
                {
                    AnimPreviewer.Play();
                }
                else if (value == false 
                        && AnimPreviewer.IsPlaying)
                {
                    AnimPreviewer.Stop();
                }

                // Only IsPlaying is raised here; bindings on IsStopped catch up only through
                // RefreshPlaybackState.
                NotifyPropertyChanged("IsPlaying");
            }
        }

        bool isLoopRegionActive = true;
        public bool IsLoopRegionActive
        {
            get { return isLoopRegionActive; }
            set
            {
                isLoopRegionActive = value;
                NotifyPropertyChanged("IsLoopRegionActive");
            }
        }

        float loopRegionStart;
        public float LoopRegionStart
        {
            get { return loopRegionStart; }
            set
            {
                loopRegionStart = value;
                NotifyPropertyChanged("LoopRegionStart");
                // The loop length depends on both ends, so this setter and the LoopRegionEnd
                // setter both raise LoopRegionLength.
                NotifyPropertyChanged("LoopRegionLength");
            }
        }

        float loopRegionEnd;
        public float LoopRegionEnd
        {
            get { return loopRegionEnd; }
            set
            {
                loopRegionEnd = value;
                NotifyPropertyChanged("LoopRegionEnd");
                NotifyPropertyChanged("LoopRegionLength");
            }
        }

        /// <summary>
        /// Returns true if playback is stopped.
        /// </summary>
        public bool IsStopped
        {
            get 
            { 
                // Stopped is the default state.
                if (null == AnimPreviewer)
                {
                    return true;
                }

                return AnimPreviewer.IsStopped; 
            }
        }

        public bool IsLoopingPlayback
        {
            get
            {
                if (AnimPreviewer == null)
                {
                    return false;
                }

                return AnimPreviewer.LoopPlayback;
            }
            set
            {
                if (AnimPreviewer != null)
                {
                    AnimPreviewer.LoopPlayback = value;
                }

                // Raised even with no previewer: the binding re-reads the getter, gets false and
                // drops back to unchecked, so setting true without a previewer doesn't stick.
                NotifyPropertyChanged("IsLoopingPlayback");
            }
        }

        public PlaybackControl() 
        {
            InitializeComponent();
            
        }

        

        #region Public Functions
        public void RefreshPlaybackState()
        {
            NotifyPropertyChanged("IsPlaying");
            NotifyPropertyChanged("IsStopped");
        }
        #endregion

        #region UI Events
        private void PlayPauseButton_Click(object sender, RoutedEventArgs e)
        {
            if (null == AnimPreviewer)
            {
                return;
            }

            // Toggles from the previewer's own state rather than going through the IsPlaying
            // setter, then refreshes both bindings at once.
            if (AnimPreviewer.IsPlaying)
            {
                AnimPreviewer.Stop();
            }
            else
            {
                AnimPreviewer.Play();
            }

            RefreshPlaybackState();
        }


        private void GoToStartButton_Click(object sender, RoutedEventArgs e)
        {

            if (null == AnimPreviewer)
            {
                return;
            }

            // Rewinds both the current time and the start time to zero; playback state is left as
            // it was and no binding is refreshed.
            AnimPreviewer.CurrentTime = 0.0f;
            AnimPreviewer.StartTime = 0.0f;
        }
  
        #endregion

        #region Private Functions
        void NotifyPropertyChanged(String propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

    }
}
