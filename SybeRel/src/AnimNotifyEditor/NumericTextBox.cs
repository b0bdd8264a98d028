/*
 * WPF text box whose Up and Down arrow keys step the number in its text by 1, or by 0.1 while Ctrl
 * is held. The preview key handler picks the step, parses the current text and writes the sum
 * back. Text that does not parse is left unchanged.
 */
using System.Windows.Controls;
using System.Windows.Input;


namespace JalraRia.SybeRel.AnimNotifyEditor
{
	public class NumericTextBox : TextBox
	{
		/// <summary>
		/// True whenever Control is held, even alongside Shift or Alt.
		/// </summary>
		bool IsCtrlDown { get { return ( ( Keyboard.Modifiers & ModifierKeys.Control ) == ModifierKeys.Control ); } }

		/// <summary>
		/// Throws on non-numeric text, so it is read only after HasValidNumericValue passes.
		/// </summary>
		double NumericValue { get { return double.Parse( this.Text ); } }

		bool HasValidNumericValue
		{
			get
			{
				double dummy = 0.0;
				return ( double.TryParse( this.Text, out dummy ) );
			}
		}

		//*************************************************
		// Constructor
		//*************************************************

		public NumericTextBox()
		{
			this.PreviewKeyDown += NumericTextBox_PreviewKeyDown;
		}

		//*************************************************
		// Methods
		//*************************************************

		private void IncreaseValue( double amount )
		{
			if( HasValidNumericValue == true )
			{
				TrySetValue( NumericValue + amount );
			}
		}

		private bool TrySetValue( double value )
		{
			// Rounds to at most three decimals, e.g. 1.23456 stepped by 0.1 shows "1.335".
			Text = value.ToString( "0.###" );
			return ( true );
		}

		//*************************************************
		// Event Handlers
		//*************************************************

		private void NumericTextBox_PreviewKeyDown( object sender, KeyEventArgs e )
		{
			if( e.Key == Key.Up )
			{
				// Marked handled even when the text is invalid, so the arrow never reaches the
				// base text box.
				e.Handled = true;
				IncreaseValue( IsCtrlDown == true ? 0.1 : 1.0 );
			}
			else if( e.Key == Key.Down )
			{
				e.Handled = true;
				IncreaseValue( IsCtrlDown == true ? -0.1 : -1.0 );
			}
		}
	}
}
