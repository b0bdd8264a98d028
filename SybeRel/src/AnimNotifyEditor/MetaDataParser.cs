/*
 * Reads comma-separated metadata strings whose first token names a widget kind. GetMetaDataType
 * only classifies the first token, case-insensitively. TryParseFloatSliderMetaData checks the
 * whole string and writes its outputs only when it succeeds. Both split the input through
 * GetTokens, which trims nothing.
 */
using System.Linq;
using System.Windows.Controls;
using JalraRia;

namespace JalraRia.SybeRel.AnimNotifyEditor
{
    public static class MetaDataParser
    {
        public enum MetaDataType
        {
            None,
            FloatSlider,
            IntSlider,
        }

        /// <summary>
        /// Returns None for null or empty input, and also when the first token names no member. For
        /// example, "FloatSlider,0,1" gives FloatSlider, while "Color,1" gives None because the
        /// parse exception is swallowed. A numeric first token such as "2" also parses, to
        /// IntSlider.
        /// </summary>
        public static MetaDataType GetMetaDataType( string metaData )
        {
            if( string.IsNullOrEmpty( metaData ) )
            {
                return MetaDataType.None;
            }

            string[] tokens = GetTokens( metaData );

            if( tokens.Count() == 0 )
            {
                return MetaDataType.None;
            }

            MetaDataType type = MetaDataType.None;

            try
            {
                type = (MetaDataType)System.Enum.Parse( typeof( MetaDataType ), tokens[0], true );
            }
            catch( System.Exception )
            {
            }

            return type;
        }

        /// <summary>
        /// Accepts "floatslider,min,max" with an optional fourth token "horizontal" or "vertical",
        /// so "FloatSlider,0,10,Vertical" yields 0, 10 and Vertical. Unlike GetMetaDataType it does
        /// not check for null input. The ref arguments are left untouched whenever it returns
        /// false.
        /// </summary>
        public static bool TryParseFloatSliderMetaData(
            string metaData,
            ref float minValue,
            ref float maxValue,
            ref Orientation orientation )
        {
            string[] tokens = GetTokens( metaData );

            if( tokens.Count() < 3 || tokens.Count() > 4 || string.Compare( tokens[0], "floatslider", true ) != 0 )
            {
                return false;
            }

            float tempMinValue = 0.0f;
            float tempMaxValue = 1.0f;
            Orientation tempOrientation = Orientation.Horizontal;

            // Numbers are parsed using the current culture's number format.
            if( !float.TryParse( tokens[1], out tempMinValue ) )
            {
                return false;
            }

            if( !float.TryParse( tokens[2], out tempMaxValue ) )
            {
                return false;
            }

            // Equal bounds pass, so a zero-width range such as "floatslider,5,5" is accepted; only
            // a minimum above the maximum fails.
            if( tempMinValue > tempMaxValue )
            {
                return false;
            }

            // Without a fourth token the orientation stays horizontal. Any other word rejects the
            // string, including one with spaces around it, since Compare does not trim.
            if( tokens.Length == 4 )
            {
                if( string.Compare( tokens[3], "vertical", true ) == 0 )
                {
                    tempOrientation = Orientation.Vertical;
                }
                else if( string.Compare( tokens[3], "horizontal", true ) != 0 )
                {
                    return false;
                }
            }

            // Yay - it parsed and we can continue
            minValue = tempMinValue;
            maxValue = tempMaxValue;
            orientation = tempOrientation;
            return true;
        }

        /// <summary>
        /// Splits on commas only and keeps empty tokens, so "floatslider,,1" yields an empty
        /// minimum token that fails to parse.
        /// </summary>
        private static string[] GetTokens( string input )
        {
            return input.Split( new char[] { ',' } );
        }
    }
}
