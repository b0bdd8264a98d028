namespace JalraRia.SybeRel.SoundBankMiner.Model
{
    /// <summary>
    /// Which kinds of referencers the miner looks at. Stored in the settings with the
    /// DataContractSerializer, so the names of the class, its namespace and its properties stay.
    /// </summary>
    public class MineOptions
    {
        public bool MineCharacters { get; set; }
        public bool MineCritters { get; set; }
        public bool MineCrumpleActors { get; set; }
        public bool MineMatinees { get; set; }
        public bool MineVoKismets { get; set; }
        public bool MinePlaySoundKismets { get; set; }
        public bool MineParticleSystems { get; set; }
        public bool MineEnvironment { get; set; }
        public bool MineLostSouls { get; set; }
    }
}
