using Xunit;

namespace JalraRia.Tests
{
    /// <summary>
    /// The host's calls into Module1 for the editors, for an id that has no editor (the editors'
    /// screens need WPF, and so do the graph and camera editors' factories), and mining the world.
    /// </summary>
    public unsafe class EditorHostCallbacksTests
    {
        const int NoEditor = 424242;

        [Fact]
        public void AnObjectWithNoGraphOpensNoGraphEditor()
        {
            // Opening an editor, as every other graph editor callback, reaches EditorFactory, whose
            // composition root needs WPF.
            Module1.NTGraphEditorFactory_CreateInstance(Engine.CreateObject(Engine.ObjectClass, "NotAGraph"));
        }

        [Fact]
        public void AnimNotifyEditorCallbacksForAnUnknownIdAreDropped()
        {
            var handler = new AnimNotifyEditorCallbackHandler { Id = NoEditor };
            Module1.OnAnimNotifyCallback(&handler, ECallbackEventType.CALLBACK_ObjectPropertyChanged, null);
            Module1.OnPreviewViewportKeyPressedStatic(new FName("SpaceBar"), (void*)NoEditor);
            Module1.OnHostWindowActivatedCallback(NoEditor, true);
            Module1.OnHostWindowActivatedCallback(NoEditor, false);
            Module1.OnHostWindowDestroyedCallback(NoEditor);
            Assert.Null(JalraRia.QuariTo.AnimNotifyEditor.NTAnimNotifyEditorFactory.FindInstance(NoEditor));
        }

        [Fact]
        public void MiningTheWorldWalksItsLevels()
        {
            Engine.CreateWorld("Map02");
            UObject* soul = Engine.AddToLevel(Engine.AddStreamingLevel("Map02_Audio"), "LostSoul", "Soul_0");
            Assert.True(Engine.SetValue(soul, Engine.FindProperty(Engine.GetClass(soul), "SoundEvent"), "Play_Wail"));
            Assert.Equal(1u, Module1.MineCurrentWorldSoundBanks());
        }
    }
}
