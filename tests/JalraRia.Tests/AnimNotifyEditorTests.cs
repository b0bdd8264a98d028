/*
 * Builds a fresh animation set for each test in the native engine model, then drives the editor's
 * wrappers and transactions through the TransactionStack of a small control double. The tests
 * check both the wrapper values and the native arrays after Do, Undo and Redo. The first
 * constructor registers the footstep class and its properties, and later constructors reuse them
 * through a static pointer. A static counter numbers each set's name, so each test finds only its
 * own sequence. The private helpers at the end read a notify's native event and the native layer
 * list for the assertions.
 */
using System.Collections.Generic;
using System.Linq;
using JalraRia.NinjaGUI.Transactions;
using JalraRia.QuariTo.AnimNotifyEditor;
using JalraRia.SybeRel.AnimNotifyEditor;
using JalraRia.SybeRel.AnimNotifyEditor.Transactions;
using Xunit;

namespace JalraRia.Tests
{
    /// <summary>
    /// The anim notify editor's jobs through its transactions and the real set, sequence and notify
    /// wrappers, seen in the stand-in host's sequence: a set with the sequence Walk, whose layers are
    /// Feet (id 1) and Voice (id 2), with a footstep at 0.5 on Feet and a conditional footstep at 1.0
    /// on Voice. The editor control itself is WPF; a double stands in for its interface.
    /// </summary>
    public unsafe class AnimNotifyEditorTests
    {
        /// <summary>
        /// Class name of the test notify type, also checked against ActualTypeName, NotifyTypes and
        /// the class of a new conditional's child.
        /// </summary>
        private const string Footstep = "NTAnimNotify_Footstep";
        private static UClass* s_footstepClass;
        /// <summary>
        /// Numbers the set names: the first constructor makes Walking0, the next Walking1, and so
        /// on, so the Single lookup at the end of the constructor matches only this test's set.
        /// </summary>
        private static int s_animSets;

        private readonly UAnimSequence* m_actualSequence;
        private readonly IAnimSequence m_sequence;
        private readonly EditorControl m_control = new EditorControl();

        public AnimNotifyEditorTests()
        {
            // Only the first constructor creates the class; the Chance property is added to the
            // shared condition class only this once as well, so it is never added twice.
            if (s_footstepClass == null)
            {
                s_footstepClass = Engine.CreateClass(Footstep, Engine.AnimNotifyClass, 0);
                Engine.AddProperty(s_footstepClass, "WwiseEvent", PropertyKind.String, 24);
                // This metadata string is what the load test reads back from the Volume property.
                Engine.AddProperty(s_footstepClass, "Volume", PropertyKind.Float, 36, "UIMin=0,UIMax=1");
                Engine.AddProperty(Engine.NotifyConditionClass, "Chance", PropertyKind.Float, 0);
            }
            string animSetName = "Walking" + s_animSets++;
            m_actualSequence = Engine.AddAnimSequence(Engine.CreateAnimSet(animSetName, "Hero"), "Walk", 2.0f);
            // Added in this order, the layers show in NativeLayers as Feet:1 then Voice:2, which
            // every layer assertion starts from.
            Engine.AddLayer(m_actualSequence, "Feet", 1);
            Engine.AddLayer(m_actualSequence, "Voice", 2);

            // Property values go through SetValue as text, so LayerId is given as "1".
            UObject* footstep = Engine.ConstructObject(s_footstepClass, (UObject*)m_actualSequence);
            SetValue(footstep, "WwiseEvent", "Step");
            SetValue(footstep, "LayerId", "1");
            // The comment "left" is set on the native event, and the load, delete and paste tests
            // read it back.
            FString.Assign(&Engine.AddNotifyEvent(m_actualSequence, (UAnimNotify*)footstep, 0.5f)->Comment, "left");

            // The child notify and the condition are constructed with the conditional as their
            // outer object, and only the conditional gets a native event below.
            var conditional = (UNTAnimNotify_Conditional*)Engine.ConstructObject(Engine.ConditionalNotifyClass, (UObject*)m_actualSequence);
            conditional->m_Notify = (UAnimNotify*)Engine.ConstructObject(s_footstepClass, (UObject*)conditional);
            conditional->m_Condition = (UNTAnimNotify_Condition*)Engine.ConstructObject(Engine.NotifyConditionClass, (UObject*)conditional);
            SetValue((UObject*)conditional->m_Notify, "WwiseEvent", "Slide");
            // Chance is written and later compared through 0.25f.ToString(), so the check follows
            // the current culture's decimal separator.
            SetValue((UObject*)conditional->m_Condition, "Chance", 0.25f.ToString());
            // Only the conditional's LayerId is set; the load test still expects its child to
            // report layer 2.
            SetValue((UObject*)conditional, "LayerId", "2");
            Engine.AddNotifyEvent(m_actualSequence, (UAnimNotify*)conditional, 1.0f);

            // The context is created after the native data is in place, and the test's sequence is
            // taken from its AnimSets by the unique set name.
            m_control.EditorContext = new NTAnimNotifyEditorContext();
            m_sequence = m_control.EditorContext.AnimSets.Single(x => x.Name == animSetName).AnimSequences[0];
        }

        [Fact]
        public void SequencesLoadTheirPlainAndConditionalNotifiesAndTheirLayers()
        {
            // The control selects the sequence before any mesh is known.
            m_sequence.OnSelected(null);

            Assert.Equal("Walk", m_sequence.Name);
            Assert.Equal(new[] { "Feet", "Voice" }, m_sequence.LayerNames);
            Assert.Equal(2, m_sequence.GetLayerId("Voice"));
            // AnimNotifies follows the native order: index 0 is the footstep at 0.5, and index 1
            // is the conditional at 1.0.
            IAnimNotify footstep = m_sequence.AnimNotifies[0];
            Assert.Equal(Footstep, footstep.ActualTypeName);
            // Time, comment, layer and a property value are compared as one array, so a single
            // failure shows all four.
            Assert.Equal(new object[] { 0.5f, "left", 1, "Step" }, new object[] { footstep.Time, footstep.Comment, footstep.LayerId, footstep.ObjectProperties["WwiseEvent"].StringValue });
            Assert.Equal("UIMin=0,UIMax=1", footstep.ObjectProperties["Volume"].MetaData);
            var conditional = (IAnimNotifyConditional)m_sequence.AnimNotifies[1];
            Assert.Equal(new object[] { 1.0f, 2, Footstep, "Slide", 2 }, new object[] { conditional.Time, conditional.LayerId, conditional.Child.ActualTypeName, conditional.Child.ObjectProperties["WwiseEvent"].StringValue, conditional.Child.LayerId });
            Assert.Equal(0.25f.ToString(), conditional.Condition.ObjectProperties["Chance"].StringValue);
            // The footstep class registered in the constructor is offered as a notify type, while
            // the conditional class is not.
            Assert.Contains(Footstep, m_control.EditorContext.NotifyTypes);
            Assert.DoesNotContain("NTAnimNotify_Conditional", m_control.EditorContext.NotifyTypes);
        }

        [Fact]
        public void AddedNotifiesGoIntoTheSequenceAndUndoRedoTakesThemOutAndBack()
        {
            // Arguments are type, layer, then time: a footstep on layer 2 at 1.5, and a
            // conditional that wraps a footstep on layer 1 at 0.25.
            var add = new AddNotifyTransaction(m_control, m_sequence, Footstep, 2, 1.5f);
            var addConditional = new AddConditionalNotifyTransaction(m_control, m_sequence, Footstep, 1, 0.25f);
            m_control.TransactionStack.Do(add);
            m_control.TransactionStack.Do(addConditional);

            Assert.Equal(new[] { 1.5f, 0.25f }, new[] { NativeEvent(add.NewNotify)->Time, NativeEvent(addConditional.NewNotify)->Time });
            Assert.Equal(new[] { 2, 1, 1 }, new[] { add.NewNotify.LayerId, addConditional.NewNotify.LayerId, addConditional.NewNotify.Child.LayerId });
            // The native conditional must point at the very objects the new wrappers hold, and its
            // child must be of the footstep class.
            var conditional = (UNTAnimNotify_Conditional*)Actual(addConditional.NewNotify);
            Assert.True(conditional->m_Notify == Actual(addConditional.NewNotify.Child));
            Assert.True(conditional->m_Condition == ((NTAnimNotifyCondition)addConditional.NewNotify.Condition).GetActualCondition());
            Assert.Equal(Footstep, Engine.GetName((UObject*)Engine.GetClass((UObject*)conditional->m_Notify)));

            // Two undos remove both new events and leave the constructor's two; the undone wrapper
            // is marked transient but keeps its time of 1.5 for Redo.
            m_control.TransactionStack.Undo();
            m_control.TransactionStack.Undo();
            Assert.Equal(2, m_actualSequence->Notifies.Array.Num);
            Assert.True(add.NewNotify.IsTransient);
            Assert.Equal(1.5f, add.NewNotify.Time);

            // Redo puts the events back at their old times, and the selection ends up holding only
            // the conditional, the one the last redo selects.
            m_control.TransactionStack.Redo();
            m_control.TransactionStack.Redo();
            Assert.Equal(new[] { 1.5f, 0.25f }, new[] { NativeEvent(add.NewNotify)->Time, NativeEvent(addConditional.NewNotify)->Time });
            Assert.False(add.NewNotify.IsTransient);
            Assert.Equal(new IAnimNotify[] { addConditional.NewNotify }, m_control.Selected);
        }

        [Fact]
        public void DeletedNotifiesComeBackWithTheirEventOnUndo()
        {
            // After Do the notify has no native event and has left the wrapper list; Undo is
            // checked against the native event's time 0.5 and comment "left", and against the
            // selection.
            IAnimNotify footstep = m_sequence.AnimNotifies[0];
            m_control.TransactionStack.Do(new DeleteNotifiesTransaction(m_control, m_sequence, new[] { footstep }));
            Assert.True(NativeEvent(footstep) == null);
            Assert.DoesNotContain(footstep, m_sequence.AnimNotifies);

            m_control.TransactionStack.Undo();
            Assert.Equal(new object[] { 0.5f, "left" }, new object[] { NativeEvent(footstep)->Time, Module1.FStringToString(&NativeEvent(footstep)->Comment) });
            Assert.False(footstep.IsTransient);
            Assert.Equal(new[] { footstep }, m_control.Selected);
        }

        [Fact]
        public void DraggingAndSnappingToThePlayheadMoveNotifiesOneUndoStepEach()
        {
            IAnimNotify[] notifies = m_sequence.AnimNotifies.ToArray();
            TransactionStack stack = m_control.TransactionStack;
            // One drag gives moves that combine; snapping moves the selection to the preview's time.
            stack.Do(new MoveNotifiesTransaction(notifies, new[] { 0.5f, 1.0f }, new[] { 0.75f, 1.25f }));
            // This move combines into the first one, so a single Undo below takes both notifies
            // from 1.0 and 1.5 straight back to 0.5 and 1.0, and CanUndo then shows that no step
            // is left.
            stack.Do(new MoveNotifiesTransaction(notifies, new[] { 0.75f, 1.25f }, new[] { 1.0f, 1.5f }));
            // A native viewport client is allocated with its time at 1.75, so the previewer's
            // CurrentTime gives the snap target.
            var client = (NTAnimPreviewViewportClient*)Module1.@new((uint)sizeof(NTAnimPreviewViewportClient));
            client->CurrentTime = 1.75f;
            var previewer = new NTAnimPreviewer(client);
            IAnimNotify[] snapped = { notifies[0] };
            // Snapping only the first notify, from 1.0 to 1.75, is its own undo step: the first
            // Undo brings it back to 1.0 while the second notify stays at 1.5.
            stack.Do(new MoveNotifiesTransaction(snapped, snapped.Select(x => x.Time), snapped.Select(x => previewer.CurrentTime)));
            Assert.Equal(new[] { 1.75f, 1.5f }, notifies.Select(x => NativeEvent(x)->Time));

            stack.Undo();
            Assert.Equal(new[] { 1.0f, 1.5f }, notifies.Select(x => NativeEvent(x)->Time));
            stack.Undo();
            Assert.Equal(new[] { 0.5f, 1.0f }, notifies.Select(x => NativeEvent(x)->Time));
            Assert.False(stack.CanUndo);
        }

        [Fact]
        public void EditingAPropertySetsItOnEverySelectedNotifyInOneUndoStep()
        {
            var conditional = (IAnimNotifyConditional)m_sequence.AnimNotifies[1];
            // These two fields come from different notifies, the footstep and the conditional's
            // child; their old values are collected before the edit so that Undo can restore them.
            BaseObjectProperty[] fields = { m_sequence.AnimNotifies[0].ObjectProperties["WwiseEvent"], conditional.Child.ObjectProperties["WwiseEvent"] };
            m_control.TransactionStack.Do(new EditFieldTransaction(fields, fields.Select(x => x.StringValue), "Jump"));
            // The new value is read from the native objects, not from the wrappers.
            Assert.Equal(new[] { "Jump", "Jump" }, new[] { GetValue(Actual(m_sequence.AnimNotifies[0]), "WwiseEvent"), GetValue(Actual(conditional.Child), "WwiseEvent") });

            m_control.TransactionStack.Undo();
            Assert.Equal(new[] { "Step", "Slide" }, fields.Select(x => x.StringValue));
        }

        [Fact]
        public void CopiedNotifiesPasteOntoALayerAtTheirTimesOrAtAGivenTime()
        {
            string copied = AnimNotifySerializer.Serialize(m_sequence.AnimNotifies.ToList(), m_control.EditorContext);
            // A null time keeps the copied times; the notifies go onto layer 2.
            var paste = new PasteNotifiesTransaction(m_control, m_sequence, copied, 2, null);
            // Copied with the conditional notify first: at a given time each notify keeps its own time.
            string copiedConditionalFirst = AnimNotifySerializer.Serialize(m_sequence.AnimNotifies.Reverse().ToList(), m_control.EditorContext);
            // The notifies go onto layer 1 at 3.0, copied in reverse order.
            var pasteHere = new PasteNotifiesTransaction(m_control, m_sequence, copiedConditionalFirst, 1, 3.0f);
            m_control.TransactionStack.Do(paste);
            m_control.TransactionStack.Do(pasteHere);

            // Two events from the constructor plus two from each paste; a pasted conditional's
            // child adds no event of its own.
            Assert.Equal(6, m_actualSequence->Notifies.Array.Num);
            // The first paste keeps 0.5 and 1.0. The second gives 3.0 and 3.5, so the two notifies
            // stay 0.5 apart after the move to 3.0.
            Assert.Equal(new[] { 0.5f, 1.0f, 3.0f, 3.5f }, paste.PastedNotifies.Concat(pasteHere.PastedNotifies).Select(x => NativeEvent(x)->Time));
            Assert.Equal(new[] { 2, 2, 1, 1 }, paste.PastedNotifies.Concat(pasteHere.PastedNotifies).Select(x => x.LayerId));
            IAnimNotify footstep = paste.PastedNotifies[0];
            Assert.Equal(new[] { "Step", "left" }, new[] { footstep.ObjectProperties["WwiseEvent"].StringValue, footstep.Comment });
            // A pasted notify gets an object name of its own rather than the copied one's.
            Assert.NotEqual(m_sequence.AnimNotifies[0].Name, footstep.Name);
            var conditional = (IAnimNotifyConditional)paste.PastedNotifies[1];
            Assert.Equal(new[] { "Slide", 0.25f.ToString() }, new[] { conditional.Child.ObjectProperties["WwiseEvent"].StringValue, conditional.Condition.ObjectProperties["Chance"].StringValue });
            // The pasted native conditional points at the pasted child, not at the original's
            // child.
            Assert.True(((UNTAnimNotify_Conditional*)Actual(conditional))->m_Notify == Actual(conditional.Child));

            // Undo removes only the second paste, going from 6 events back to 4, and Redo restores
            // its notifies at 3.0 and 3.5.
            m_control.TransactionStack.Undo();
            Assert.Equal(4, m_actualSequence->Notifies.Array.Num);
            m_control.TransactionStack.Redo();
            Assert.Equal(new[] { 3.0f, 3.5f }, pasteHere.PastedNotifies.Select(x => NativeEvent(x)->Time));
        }

        [Fact]
        public void LayersAreAddedRenamedAndRemovedWithTheirNotifiesUndoAndRedo()
        {
            IAnimNotify footstep = m_sequence.AnimNotifies[0];
            TransactionStack stack = m_control.TransactionStack;
            // The added layer takes id 3, and the rename keeps that id while changing the name to
            // Hands.
            stack.Do(new AddLayerTransaction("New Layer", m_sequence));
            stack.Do(new RenameLayerTransaction("Hands", "New Layer", m_sequence));
            Assert.Equal(new[] { "Feet:1", "Voice:2", "Hands:3" }, NativeLayers());

            // Removing Feet also removes the native event of the footstep on it.
            stack.Do(new RemoveLayersTransaction(new[] { "Feet" }, m_sequence));
            Assert.Equal(new[] { "Voice:2", "Hands:3" }, NativeLayers());
            Assert.True(NativeEvent(footstep) == null);

            // Undo appends Feet at the end of the native list with its old id 1, and gives the
            // footstep its event back at 0.5.
            stack.Undo();
            Assert.Equal(new[] { "Voice:2", "Hands:3", "Feet:1" }, NativeLayers());
            Assert.Equal(0.5f, NativeEvent(footstep)->Time);
            Assert.Equal("Feet", m_sequence.GetLayerName(footstep.LayerId));
            // These undos take back the rename and then the add, so Hands is gone and Feet stays
            // at the end.
            stack.Undo();
            stack.Undo();
            Assert.Equal(new[] { "Voice:2", "Feet:1" }, NativeLayers());
            // Redo brings Hands back with id 3, now after Feet.
            stack.Redo();
            stack.Redo();
            Assert.Equal(new[] { "Voice:2", "Feet:1", "Hands:3" }, NativeLayers());
        }

        [Fact]
        public void ALayerAddedAgainAfterAnUndoneAddAndARenameTakesAnIdNoLayerHolds()
        {
            TransactionStack stack = m_control.TransactionStack;
            // The undone add leaves Feet:1 and Voice:2. The second add takes 3 and keeps it
            // through the rename to Hands, so the next New Layer must take 4 rather than 3 again.
            stack.Do(new AddLayerTransaction("New Layer", m_sequence));
            stack.Undo();
            stack.Do(new AddLayerTransaction("New Layer", m_sequence));
            stack.Do(new RenameLayerTransaction("Hands", "New Layer", m_sequence));
            stack.Do(new AddLayerTransaction("New Layer", m_sequence));
            Assert.Equal(new[] { "Feet:1", "Voice:2", "Hands:3", "New Layer:4" }, NativeLayers());
        }

        [Fact]
        public void ANameAddedForTheUnnamedLayerOfNotifiesNamesThatLayer()
        {
            IAnimNotify footstep = m_sequence.AnimNotifies[0];
            // The footstep's native LayerId is set to 5, an id that no named layer holds, so its
            // name reads as empty.
            SetValue((UObject*)Actual(footstep), "LayerId", "5");
            Assert.Equal("", m_sequence.GetLayerName(5));

            // As the timeline names each unnamed layer that notifies use when it shows the sequence.
            m_sequence.LayerNames.Add("New Layer");
            Assert.Equal("New Layer", m_sequence.GetLayerName(footstep.LayerId));
        }

        [Fact]
        public void PreviewViewportKeysPlayAndStopThePreviewAndItsCameraIsKeptInTheViewport()
        {
            var client = (NTAnimPreviewViewportClient*)Module1.@new((uint)sizeof(NTAnimPreviewViewportClient));
            // The previewer's StartTime is 0.5, the time that stopping returns the client to.
            var previewer = new NTAnimPreviewer(client) { StartTime = 0.5f };
            previewer.OnPreviewViewportKeyPressed(new FName("SpaceBar"));
            Assert.True(previewer.IsPlaying && client->bPlaying == 1);
            client->CurrentTime = 1.25f;
            // A second SpaceBar stops playback and puts the client's CurrentTime back from 1.25 to
            // 0.5; bPlaying is compared as an unsigned 0.
            previewer.OnPreviewViewportKeyPressed(new FName("SpaceBar"));
            Assert.Equal(new object[] { false, 0u, 0.5f }, new object[] { previewer.IsPlaying, client->bPlaying, client->CurrentTime });
            // Home sets both the client's StartTime and its CurrentTime to 0.
            previewer.OnPreviewViewportKeyPressed(new FName("Home"));
            Assert.Equal(new[] { 0.0f, 0.0f }, new[] { client->StartTime, client->CurrentTime });
            previewer.Dispose();

            // As the control saves the camera per mesh and restores it.
            previewer.CameraPosition = new Vector3d("1,2,3");
            previewer.CameraRotation = new Vector3d("0,16384,0");
            Assert.Equal(new[] { 1.0f, 2.0f, 3.0f, 16384.0f }, new[] { client->ViewLocation.X, client->ViewLocation.Y, client->ViewLocation.Z, client->ViewRotation.Yaw });
            Assert.Equal(new[] { "1,2,3", "0,16384,0" }, new[] { previewer.CameraPosition.ToString(), previewer.CameraRotation.ToString() });
        }

        private static UAnimNotify* Actual(IAnimNotify notify)
        {
            // The cast throws for any IAnimNotify that is not an NTAnimNotify.
            return ((NTAnimNotify)notify).GetActualNotify();
        }

        private static void SetValue(UObject* obj, string property, string value)
        {
            // Engine.SetValue reports success as a bool, so a set that fails, such as one on a
            // property the class lacks, fails the test here.
            Assert.True(Engine.SetValue(obj, Engine.FindProperty(Engine.GetClass(obj), property), value));
        }

        private static string GetValue(UAnimNotify* notify, string property)
        {
            return Engine.GetValue((UObject*)notify, Engine.FindProperty(Engine.GetClass((UObject*)notify), property));
        }

        /// <summary>The notify's event in the native sequence; null when it has none.</summary>
        private FAnimNotifyEvent* NativeEvent(IAnimNotify notify)
        {
            // Events are matched by the native notify pointer, so an event is found at whatever
            // index Undo or Redo put it.
            for (int i = 0; i < m_actualSequence->Notifies.Array.Num; i++)
            {
                FAnimNotifyEvent* notifyEvent = Module1.GetArrayElement(&m_actualSequence->Notifies, i);
                if (notifyEvent->Notify == Actual(notify))
                {
                    return notifyEvent;
                }
            }
            return null;
        }

        /// <summary>The native sequence's layers as "name:id".</summary>
        private List<string> NativeLayers()
        {
            // LayerIds is read at each index of LayerNames, so the two native arrays are taken as
            // parallel and equally long.
            return Enumerable.Range(0, m_actualSequence->LayerNames.Array.Num)
                .Select(i => Module1.FStringToString(Module1.GetArrayElement(&m_actualSequence->LayerNames, i)) + ":" + *Module1.GetArrayElement(&m_actualSequence->LayerIds, i))
                .ToList();
        }

        /// <summary>
        /// A control double that holds one TransactionStack for the whole test, has no previewer,
        /// and records the last selection it was given.
        /// </summary>
        private class EditorControl : IAnimNotifyEditorControl
        {
            private readonly TransactionStack m_transactionStack = new TransactionStack();

            public IAnimNotifyEditorContext EditorContext { get; set; }

            public TransactionStack TransactionStack
            {
                get { return m_transactionStack; }
            }

            public BaseAnimPreviewer AnimPreviewer
            {
                get { return null; }
            }

            /// <summary>
            /// Selected is null until a transaction first calls SelectNotifies.
            /// </summary>
            public List<IAnimNotify> Selected { get; private set; }

            public void SelectNotifies(IEnumerable<IAnimNotify> toSelect)
            {
                // Each call replaces the whole selection, which is why the assertions after Redo
                // and Undo see only the last transaction's notifies.
                Selected = toSelect.ToList();
            }
        }
    }
}
