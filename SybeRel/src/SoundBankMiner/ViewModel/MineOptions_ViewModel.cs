/*
 * Wraps a MineOptions model so each mining switch can be bound in the view. Every getter reads the
 * matching flag on the model and every setter writes it straight through, then raises a change
 * notification under the property's own name. No copy of the flags is kept, so any other holder of
 * the same MineOptions instance sees changes at once.
 */
using JalraRia.NinjaGUI;
using JalraRia.SybeRel.SoundBankMiner.Model;

namespace JalraRia.SybeRel.SoundBankMiner.ViewModel
{
	public class MineOptions_ViewModel : ObservableObject
	{
		/// <summary>
		/// Set only by the constructor, which stores whatever it is given; every property reads
		/// through it.
		/// </summary>
		public MineOptions Model { get; private set; }

		public bool MineCharacters
		{
			get
			{
				return Model.MineCharacters;
			}
			set
			{
				// Unlike the guarded setters in MainWindow_ViewModel, these raise the notification
				// even when the value is unchanged.
				Model.MineCharacters = value;
				OnPropertyChanged( "MineCharacters" );
			}
		}

		public bool MineCritters
		{
			get
			{
				return Model.MineCritters;
			}
			set
			{
				Model.MineCritters = value;
				OnPropertyChanged( "MineCritters" );
			}
		}

		public bool MineCrumpleActors
		{
			get
			{
				return Model.MineCrumpleActors;
			}
			set
			{
				Model.MineCrumpleActors = value;
				OnPropertyChanged( "MineCrumpleActors" );
			}
		}

		public bool MineMatinees
		{
			get
			{
				return Model.MineMatinees;
			}
			set
			{
				Model.MineMatinees = value;
				OnPropertyChanged( "MineMatinees" );
			}
		}

		public bool MineVoKismets
		{
			get
			{
				return Model.MineVoKismets;
			}
			set
			{
				Model.MineVoKismets = value;
				OnPropertyChanged( "MineVoKismets" );
			}
		}
		
		public bool MinePlaySoundKismets
		{
			get
			{
				return Model.MinePlaySoundKismets;
			}
			set
			{
				Model.MinePlaySoundKismets = value;
				OnPropertyChanged( "MinePlaySoundKismets" );
			}
		}

		public bool MineParticleSystems
		{
			get
			{
				return Model.MineParticleSystems;
			}
			set
			{
				Model.MineParticleSystems = value;
				OnPropertyChanged( "MineParticleSystems" );
			}
		}

		public bool MineEnvironment
		{
			get
			{
				return Model.MineEnvironment;
			}
			set
			{
				Model.MineEnvironment = value;
				OnPropertyChanged( "MineEnvironment" );
			}
		}

		public bool MineLostSouls
		{
			get
			{
				return Model.MineLostSouls;
			}
			set
			{
				Model.MineLostSouls = value;
				OnPropertyChanged( "MineLostSouls" );
			}
		}

		public MineOptions_ViewModel( MineOptions model )
		{
			Model = model;
		}
	}
}
