namespace JalraRia.SybeRel.SoundBankMiner.Model
{
    /// <summary>
    /// Which kinds of referencers the miner looks at; new options look at every kind. Stored in the
    /// settings with the DataContractSerializer, so the names of the class, its namespace and its
    /// properties stay.
    /// </summary>
    public class MineOptions
    {
        public bool MineCharacters { get; set; } = true;
        public bool MineCritters { get; set; } = true;
        public bool MineCrumpleActors { get; set; } = true;
        public bool MineMatinees { get; set; } = true;
        public bool MineVoKismets { get; set; } = true;
        public bool MinePlaySoundKismets { get; set; } = true;
        public bool MineParticleSystems { get; set; } = true;
        public bool MineEnvironment { get; set; } = true;
        public bool MineLostSouls { get; set; } = true;
    }
}
