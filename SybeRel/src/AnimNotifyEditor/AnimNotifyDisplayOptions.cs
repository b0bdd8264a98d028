namespace JalraRia.SybeRel.AnimNotifyEditor
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Container class for all the different possible colorings and image sources for any given notify.
    /// </summary>
    public class AnimNotifyDisplayOptions
    {
        private const string BaseTypeImagePath = "pack://application:,,,/SybeRel;component/AnimNotifyEditor/Images/type_";
        private const string AnimNotifyKismetType = "animnotify_kismet";
        private const string NTCamAnimNotifyStopMatineeType = "ntcam_animnotify_stopmatinee";
        private const string NTCamAnimNotifyPlayMatineeType = "ntcam_animnotify_playmatinee";
        private const string NTAnimNotifyWwisePostEventType = "ntanimnotify_wwise_postevent";
        private const string NTAnimNotifyFootstepType = "ntanimnotify_footstep";
        private const string NTAnimNotifyConditionalType = "ntanimnotify_conditional";
        private const string NTAnimNotifyPlayVOLineType = "ntanimnotify_playvoline";
        private const string AnimNotify_PlayParticleEffectType = "animnotify_playparticleeffect";
        private const string NTAnimNotify_StartCombatEffectType = "ntanimnotify_startcombateffect";
        private const string NTAnimNotify_StopCombatEffectType = "ntanimnotify_stopcombateffect";
        private const string NTAnimNotify_AttachNewCombatEffectType = "ntanimnotify_attachnewcombateffect";
        private const string NTAnimNotify_FadeCombatTrailType = "ntanimnotify_fadecombattrail";
        private const string NTAnimNotify_MaterialInstance_ScalarParam = "ntanimnotify_materialinstance_scalarparam";

        #region Members

        // Default icon and colour for non-overriden notifies that are saved and loaded into the editor.
        public static AnimNotifyDisplayOptions DefaultOption { get; private set; }
        public static Uri DefaultImageSourceUri { get; private set; }
        private static Color DefaultColor { get; set; }

        // Cached image source object to prevent constant memory copies.
        private ImageSource imageSource;
        
        // Key value pairs that define the default image and color scheme for the different notify types.
        private static Dictionary<string, AnimNotifyDisplayOptions> cachedOptions;

        /// <summary>
        /// Gets the uri that points to the required image resource.
        /// </summary>
        public Uri ImageSourceUri { get; private set; }

        /// <summary>
        /// Gets the color of the notify for determining the border colour
        /// </summary>
        public Color Color { get; private set; }

        /// <summary>
        /// Gets the cached image source for this notify type. If it has not been created yet construct a frozen bitmap image source then save it for future use.
        /// </summary>
        public ImageSource ImageSource
        {
            get
            {
                // Created lazily on first access, so a bad resource path only fails when the image
                // is first shown, not at construction.
                if (this.imageSource == null)
                {
                    // Freezing makes the bitmap read-only, which lets one cached instance be
                    // shared across elements and read from other threads.
                    var image = new BitmapImage(this.ImageSourceUri);
                    image.Freeze();
                    this.imageSource = image;
                }

                return this.imageSource;
            }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the AnimNotifyDisplayOptions class.
        /// </summary>
        /// <param name="color">Color of the notify border.</param>
        /// <param name="imageSourceUri">Uri to point to that notifies image.</param>
        public AnimNotifyDisplayOptions(Color color, Uri imageSourceUri)
        {
            this.Color = color;
            this.ImageSourceUri = imageSourceUri;
        }

        #region Constructor

        /// <summary>
        /// Initializes static members of the AnimNotifyDisplayOptions class.
        /// </summary>
        static AnimNotifyDisplayOptions()
        {
            // Every icon path is BaseTypeImagePath plus a name plus ".png", so the default
            // resolves to ".../Images/type_default.png".
            DefaultImageSourceUri = new Uri(string.Format("{0}default.png", BaseTypeImagePath), UriKind.RelativeOrAbsolute);
            // Light grey (216, 216, 216) is used for any notify type that has no entry below.
            DefaultColor = Color.FromRgb(216, 216, 216);
            DefaultOption = new AnimNotifyDisplayOptions(DefaultColor, DefaultImageSourceUri);
        }
        #endregion

        /// <summary>
        /// Gets the assocated display options for a given string based notify type.
        /// </summary>
        /// <param name="notifyTypeName">String denoting the type of notify.</param>
        /// <returns>Display options for those types. If not found it returns the default option.</returns>
        public static AnimNotifyDisplayOptions GetByType(string notifyTypeName)
        {
            if (string.IsNullOrEmpty(notifyTypeName))
            {
                return DefaultOption;
            }
            else
            {
                // The table is built once on the first lookup with a non-empty name and kept for
                // the life of the process. The null check and fill are not locked, so concurrent
                // first calls can each build a table.
                if (cachedOptions == null)
                {
                    cachedOptions = new Dictionary<string, AnimNotifyDisplayOptions>();

                    // Keys must be lowercase because lookups lower the incoming name; a mixed-case
                    // key here would never match.
                    cachedOptions[NTCamAnimNotifyPlayMatineeType] = new AnimNotifyDisplayOptions(Colors.GreenYellow, GetImageSourceUri(NTCamAnimNotifyPlayMatineeType));
                    cachedOptions[NTCamAnimNotifyStopMatineeType] = new AnimNotifyDisplayOptions(Colors.Tomato, GetImageSourceUri(NTCamAnimNotifyStopMatineeType));
                    cachedOptions[NTAnimNotify_StartCombatEffectType] = new AnimNotifyDisplayOptions(Colors.GreenYellow, GetImageSourceUri(NTAnimNotify_StartCombatEffectType));
                    cachedOptions[NTAnimNotify_StopCombatEffectType] = new AnimNotifyDisplayOptions(Colors.Tomato, GetImageSourceUri(NTAnimNotify_StopCombatEffectType));
                    cachedOptions[AnimNotify_PlayParticleEffectType] = new AnimNotifyDisplayOptions(Colors.Cyan, GetImageSourceUri(AnimNotify_PlayParticleEffectType));
                    cachedOptions[NTAnimNotify_AttachNewCombatEffectType] = new AnimNotifyDisplayOptions(Colors.GreenYellow, GetImageSourceUri(NTAnimNotify_AttachNewCombatEffectType));
                    cachedOptions[NTAnimNotify_FadeCombatTrailType] = new AnimNotifyDisplayOptions(Colors.Orange, GetImageSourceUri(NTAnimNotify_FadeCombatTrailType));
                    // To add a type, give it a key here and a matching "type_<key>.png" image
                    // resource; a missing image only shows up when ImageSource is read.
                    cachedOptions[NTAnimNotify_MaterialInstance_ScalarParam] = new AnimNotifyDisplayOptions(Colors.White, GetImageSourceUri(NTAnimNotify_MaterialInstance_ScalarParam));

                    cachedOptions[AnimNotifyKismetType] = new AnimNotifyDisplayOptions(Colors.Magenta, GetImageSourceUri(AnimNotifyKismetType));
                    cachedOptions[NTAnimNotifyConditionalType] = new AnimNotifyDisplayOptions(Colors.Gold, GetImageSourceUri(NTAnimNotifyConditionalType));
                    cachedOptions[NTAnimNotifyWwisePostEventType] = new AnimNotifyDisplayOptions(Colors.LightGreen, GetImageSourceUri(NTAnimNotifyWwisePostEventType));
                    cachedOptions[NTAnimNotifyFootstepType] = new AnimNotifyDisplayOptions(Colors.CornflowerBlue, GetImageSourceUri(NTAnimNotifyFootstepType));
                    cachedOptions[NTAnimNotifyPlayVOLineType] = new AnimNotifyDisplayOptions(Colors.Pink, GetImageSourceUri(NTAnimNotifyPlayVOLineType));
                }
                
                AnimNotifyDisplayOptions option = null;
                // Matching ignores case, so "NTAnimNotify_Footstep" and "ntanimnotify_footstep"
                // both find the footstep entry. ToLower uses the current culture.
                if (cachedOptions.TryGetValue(notifyTypeName.ToLower(), out option))
                {
                    return option;
                }
            }

            // No options for that type we must have a like name that could not resolve.
            return DefaultOption;
        }

        /// <summary>
        /// Sets up the resource path for where the specific image should be in order to easily map images to notifies.
        /// </summary>
        /// <param name="typeName">Notify type type name.</param>
        /// <returns>Resource location for the image.</returns>
        private static Uri GetImageSourceUri(string typeName)
        {
            // The name is lowered here too, so "NTAnimNotify_Footstep" maps to
            // ".../Images/type_ntanimnotify_footstep.png".
            return new Uri(
                string.Format("{0}{1}.png", BaseTypeImagePath, typeName.ToLower()),
                UriKind.RelativeOrAbsolute);
        }
    }
}
