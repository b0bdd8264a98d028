// The example host: plays the native editor. It reads steps, one a line (an area, an action and
// its values), from the file named on its command line, or from the command line itself with the
// steps split by ';'. It sets up the stand-in engine objects the steps name, calls Module1's
// exports as the editor does, and prints what comes back and what the stand-in host received.
// A step that needs WPF stops under Mono: the runtime cannot find PresentationFramework.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

/// <summary>
/// The static pointers below carry state from one step to the next, so steps must come in order: a
/// step such as "landscape tool" reads the pointer that an earlier "landscape open" set.
/// </summary>
internal static unsafe class Program
{
    /// <summary>
    /// One list per opened host object, each holding the lines that object recorded; a list added
    /// by an open step stays here after its close step.
    /// </summary>
    private static readonly List<List<string>> s_received = new List<List<string>>();

    /// <summary>
    /// Set by the open, init or world step of its area and read by that area's later steps; a
    /// second open step replaces it.
    /// </summary>
    private static FLandscapeEditWindow* s_landscape;

    private static FFoliageEditWindow* s_foliage;

    private static NSwarm.FSwarmInterfaceImpl* s_swarm;

    private static ULevel* s_level;

    private static NTMassiveLodsPage* s_lodsPage;

    private static HWND__* s_lodsParent;

    /// <summary>
    /// Returns 0 whatever the steps do: a failing step is printed and the next step still runs.
    /// </summary>
    private static int Main(string[] args)
    {
        // Exactly one argument that names an existing file is read line by line; anything else is
        // joined with spaces and split on ';', so "landscape open; landscape brush 2.5" gives two
        // steps.
        IEnumerable<string> steps = args.Length == 1 && File.Exists(args[0]) ? File.ReadAllLines(args[0]) : string.Join(" ", args).Split(';');
        // Trimming comes first, so blank lines and lines starting with '#' after leading spaces
        // are skipped too.
        foreach (string step in steps.Select(s => s.Trim()).Where(s => s.Length > 0 && !s.StartsWith("#")))
        {
            Console.WriteLine("> " + step);
            // Only spaces separate words and repeated spaces collapse; a trimmed, non-empty step
            // always yields at least one word, so words[0] exists.
            string[] words = step.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                // A step with no action passes "" and falls to the default case, which throws and
                // is printed as failed.
                Run(words[0], words.Length > 1 ? words[1] : "", words.Skip(2).ToArray());
            }
            catch (Exception e)
            {
                // The deepest inner exception carries the reason when a load failure arrives
                // wrapped in another exception.
                Exception cause = e;
                while (cause.InnerException != null)
                {
                    cause = cause.InnerException;
                }
                // Under Mono a type that names a WPF type does not load either.
                bool needsWpf = cause is FileNotFoundException || cause is TypeLoadException;
                // The printed type is the outer exception's, the message the innermost one's.
                Console.WriteLine((needsWpf ? "  stopped, needs WPF: " : "  failed: ") + e.GetType().Name + ": " + cause.Message);
            }
            // Runs after every step, failed or not, so each recorded line is printed once, under
            // the step that caused it, then cleared.
            foreach (List<string> received in s_received)
            {
                received.ForEach(line => Console.WriteLine("  host received: " + line));
                received.Clear();
            }
        }
        return 0;
    }

    private static void Run(string area, string action, string[] values)
    {
        // Values joined by single spaces: "landscape tool  A  B" gives text "A B".
        string text = string.Join(" ", values);
        switch (area + " " + action)
        {
            case "landscape open":
                var landscape = new MLandscapeEditWindow();
                s_received.Add(landscape.Received);
                // The native struct is allocated by Module1's allocator with its own size; its
                // handle root is constructed before Assign stores the managed window into it.
                s_landscape = (FLandscapeEditWindow*)Module1.@new((uint)sizeof(FLandscapeEditWindow));
                Engine.ConstructRoot(&s_landscape->WindowControl._handle);
                Module1.LandscapeEditWindowHandle_Assign((msclr.LandscapeEditWindowHandle*)&s_landscape->WindowControl, landscape);
                break;
            case "landscape tool":
                // A default FString on the stack, filled from the text and passed by address.
                FString tool = default(FString);
                FString.Assign(&tool, text);
                Module1.LandscapeEditWindow_NotifyCurrentToolChanged(s_landscape, &tool);
                break;
            case "landscape mask":
                // Parsed as unsigned, so "landscape mask 1" works and a negative or non-numeric
                // value throws and is printed as failed.
                Module1.LandscapeEditWindow_NotifyMaskEnableChanged(s_landscape, uint.Parse(text));
                break;
            case "landscape brush":
                // float.Parse uses the current culture's number format.
                Module1.LandscapeEditWindow_NotifyBrushSizeChanged(s_landscape, float.Parse(text));
                break;
            case "landscape components":
                Module1.LandscapeEditWindow_NotifyBrushComponentSizeChanged(s_landscape, int.Parse(text));
                break;
            case "landscape event":
                // Event turns "MapChange" into CALLBACK_MapChange.
                Module1.LandscapeEditWindow_Send(s_landscape, Event(text));
                break;
            case "landscape close":
                // The handle is reset to null before its root is destructed and the struct freed.
                Module1.LandscapeEditWindowHandle_Reset((msclr.LandscapeEditWindowHandle*)&s_landscape->WindowControl, null);
                Module1.LandscapeEditWindowRoot_Destruct(&s_landscape->WindowControl);
                Module1.delete(s_landscape);
                break;
            case "foliage open":
                var foliage = new MFoliageEditWindow();
                s_received.Add(foliage.Received);
                s_foliage = (FFoliageEditWindow*)Module1.@new((uint)sizeof(FFoliageEditWindow));
                Engine.ConstructRoot(&s_foliage->WindowControl._handle);
                Module1.FoliageEditWindowHandle_Assign((msclr.FoliageEditWindowHandle*)&s_foliage->WindowControl, foliage);
                break;
            case "foliage event":
                Module1.FoliageEditWindow_Send(s_foliage, Event(text));
                break;
            case "foliage meshes":
                Module1.FoliageEditWindow_NotifyFoliageMeshesChanged(s_foliage);
                break;
            case "foliage save":
                Module1.FoliageEditWindow_SaveWindowSettings(s_foliage);
                break;
            case "foliage close":
                Module1.FoliageEditWindowHandle_Reset((msclr.FoliageEditWindowHandle*)&s_foliage->WindowControl, null);
                Module1.FoliageEditWindowRoot_Destruct(&s_foliage->WindowControl);
                Module1.delete(s_foliage);
                break;
            case "welcome show":
                Module1.ShowWelcomeScreen();
                // The frame is printed after each welcome step to show its content and window
                // state.
                PrintFrame(&Module1.WelcomeScreen->HostFrame);
                break;
            case "welcome event":
                Module1.WelcomeScreen_Send(Module1.WelcomeScreen, Event(text));
                PrintFrame(&Module1.WelcomeScreen->HostFrame);
                break;
            case "swarm open":
                var swarm = new NSwarm.FSwarmInterfaceManagedImpl();
                s_received.Add(swarm.Received);
                s_swarm = (NSwarm.FSwarmInterfaceImpl*)Module1.@new((uint)sizeof(NSwarm.FSwarmInterfaceImpl));
                Module1.SwarmInterfaceManagedImplRoot_Construct(&s_swarm->ManagedSwarmInterface);
                Module1.SwarmInterfaceManagedImplRoot_Assign(&s_swarm->ManagedSwarmInterface, swarm);
                break;
            case "swarm info":
                var info = (NSwarm.FInfoMessage*)Module1.@new((uint)sizeof(NSwarm.FInfoMessage));
                // The text is pinned only for the construct and send calls, which both run inside
                // the fixed block; the message is freed after the result is printed.
                fixed (char* chars = text)
                {
                    Module1.FInfoMessage_Construct(info, chars);
                    Print("SendMessage", Module1.SwarmInterfaceImpl_SendMessage(s_swarm, (NSwarm.FMessage*)info));
                }
                Module1.delete(info);
                break;
            case "swarm response":
                var response = (NSwarm.FTaskRequestResponse*)Module1.@new((uint)sizeof(NSwarm.FTaskRequestResponse));
                // The integer is cast to the enum without a range check, so any number is passed
                // on.
                Module1.FTaskRequestResponse_Construct(response, (NSwarm.TTaskRequestResponseType)int.Parse(text));
                Print("SendMessage", Module1.SwarmInterfaceImpl_SendMessage(s_swarm, (NSwarm.FMessage*)response));
                Module1.delete(response);
                break;
            case "swarm log":
                // values[0] is the verbosity, values[1] a hexadecimal number and the rest the
                // message: "swarm log 2 ff hello world" gives 2, 255 and "hello world"; fewer than
                // two values throws.
                fixed (char* chars = string.Join(" ", values.Skip(2)))
                {
                    Print("Log", Module1.SwarmInterfaceImpl_Log(s_swarm, (NSwarm.TVerbosityLevel)int.Parse(values[0]), Convert.ToUInt32(values[1], 16), chars));
                }
                break;
            case "swarm close":
                Print("CloseConnection", Module1.SwarmInterfaceImpl_CloseConnection(s_swarm));
                break;
            case "newmap show":
                PrintFrame(&Engine.ShowNewMapScreen()->HostFrame);
                break;
            case "newmap destroy":
                // The frame is copied out by value before DestroyNewMapScreen, so PrintFrame reads
                // the copy rather than the screen's memory.
                HostFrameRoot frame = Module1.NewMapScreen->HostFrame;
                Module1.DestroyNewMapScreen();
                PrintFrame(&frame);
                break;
            case "world new":
                // The persistent level of the new world becomes the level that later "world
                // component" steps fill.
                s_level = Engine.CreateWorld(text)->PersistentLevel;
                break;
            case "world level":
                // A streaming level replaces the current level for the following component steps.
                s_level = Engine.AddStreamingLevel(text);
                break;
            case "world component":
                // values[0] is the component's name, followed by three numbers parsed with the
                // current culture.
                Engine.AddPrimitiveComponent(s_level, values[0], float.Parse(values[1]), float.Parse(values[2]), float.Parse(values[3]));
                break;
            case "graph open":
                // values[0] and the remaining values are passed to CreateGraph as they stand.
                INTGraphEditor_Graph_Interface* graph = Engine.CreateGraph(values[0], values.Skip(1).ToArray());
                Module1.NTGraphEditorFactory_CreateInstance(graph->Object);
                break;
            case "graph callbacks":
                // The editor id comes from the text; the handler is allocated natively and carries
                // that id.
                int graphEditor = int.Parse(text);
                var graphHandler = (NTGraphEditorCallbackHandler*)Module1.@new((uint)sizeof(NTGraphEditorCallbackHandler));
                graphHandler->Id = graphEditor;
                // Send prints each call's name first, so if one throws, its name is already shown
                // and the rest of the step is skipped.
                Send("OnHostPanelResizedCallbackGraphEditor", () => Module1.OnHostPanelResizedCallbackGraphEditor(0, 0, 800, 600, graphEditor));
                Send("OnHostWindowActivatedCallbackGraphEditor", () => Module1.OnHostWindowActivatedCallbackGraphEditor(graphEditor, true));
                Send("OnDataChangedCallbackNTGraphEditor", () => Module1.OnDataChangedCallbackNTGraphEditor(graphHandler, ECallbackEventType.CALLBACK_ObjectPropertyChanged, null));
                Send("OnHostWindowDestroyedCallbackGraphEditor", () => Module1.OnHostWindowDestroyedCallbackGraphEditor(graphEditor));
                break;
            case "anim open":
                // Values are the set name, the sequence name and the preview mesh name, in that
                // order: "anim open Set Walk Mesh"; the sequence is given a length of 2.
                UAnimSet* animSet = Engine.CreateAnimSet(values[0], values[2]);
                Module1.ShowAnimNotifyEditor(animSet, Engine.AddAnimSequence(animSet, values[1], 2f), null);
                break;
            case "anim callbacks":
                int animEditor = int.Parse(text);
                var animHandler = (AnimNotifyEditorCallbackHandler*)Module1.@new((uint)sizeof(AnimNotifyEditorCallbackHandler));
                animHandler->Id = animEditor;
                Send("OnAnimNotifyCallback", () => Module1.OnAnimNotifyCallback(animHandler, ECallbackEventType.CALLBACK_ObjectPropertyChanged, null));
                // The editor id travels as the pointer value, as the viewport's UserData does for
                // real key presses.
                Send("OnPreviewViewportKeyPressedStatic", () => Module1.OnPreviewViewportKeyPressedStatic(new FName("SpaceBar"), (void*)animEditor));
                Send("OnHostWindowActivatedCallback", () => Module1.OnHostWindowActivatedCallback(animEditor, true));
                Send("OnHostWindowDestroyedCallback", () => Module1.OnHostWindowDestroyedCallback(animEditor));
                break;
            case "camera open":
                Module1.CameraEditor_CreateInstance();
                break;
            case "camera callbacks":
                // This handler's Id is left unset, and the other camera calls pass 0 as the editor
                // id.
                var cameraHandler = (CameraEditorCallbackHandler*)Module1.@new((uint)sizeof(CameraEditorCallbackHandler));
                Send("CameraEditor_OnControlPointsChangedExternally", () => Module1.CameraEditor_OnControlPointsChangedExternally());
                Send("OnCameraEventCallbackCameraEditor", () => Module1.OnCameraEventCallbackCameraEditor(cameraHandler, ECallbackEventType.CALLBACK_MapChange, null));
                Send("OnHostPanelResizedCallbackCameraEditor", () => Module1.OnHostPanelResizedCallbackCameraEditor(0, 0, 800, 600, 0));
                Send("OnHostWindowActivatedCallbackCameraEditor", () => Module1.OnHostWindowActivatedCallbackCameraEditor(0, true));
                Send("OnHostWindowDestroyedCallbackCameraEditor", () => Module1.OnHostWindowDestroyedCallbackCameraEditor(0));
                break;
            case "lods init":
                s_lodsPage = (NTMassiveLodsPage*)Module1.@new((uint)sizeof(NTMassiveLodsPage));
                // The page's root is initialised with null before the page itself is initialised.
                Module1.InitMassiveLodsPageRoot(&s_lodsPage->Page, null);
                s_lodsParent = Engine.CreateWindowHandle(null, 0, 0, 800, 600);
                // A one-byte allocation is passed as the page host, and the 800 by 600 parent
                // window made above as its parent.
                Print("InitMassiveLodsPage", Module1.InitMassiveLodsPage(s_lodsPage, (WxNTMassiveLodsPageHost*)Module1.@new(1u), s_lodsParent));
                break;
            case "lods show":
                // The show flag is parsed as unsigned, so "lods show 1" or "lods show 0".
                Module1.ShowMassiveLodsPage(s_lodsPage, uint.Parse(text));
                break;
            case "lods refresh":
                Module1.RefreshMassiveLodsPage(s_lodsPage);
                break;
            case "lods resize":
                // Four integers are passed to the resize in the order given, together with the
                // parent window made by "lods init".
                Module1.ResizeMassiveLodsPage(s_lodsPage, s_lodsParent, int.Parse(values[0]), int.Parse(values[1]), int.Parse(values[2]), int.Parse(values[3]));
                break;
            case "lods focus":
                Module1.FocusMassiveLodsPage(s_lodsPage);
                break;
            case "lods event":
                Module1.OnMassiveLodsPageCallback(s_lodsPage, Event(text));
                break;
            case "miner mine":
                Print("MineCurrentWorldSoundBanks", Module1.MineCurrentWorldSoundBanks());
                break;
            case "miner show":
                Module1.ShowSoundBankMiner();
                break;
            case "miner shutdown":
                Module1.ShutdownSoundBankMiner();
                break;
            default:
                // Main catches this and prints it as a failed step.
                throw new ArgumentException("unknown step");
        }
    }

    private static ECallbackEventType Event(string name)
    {
        // Enum.Parse here is case-sensitive, and an unknown name throws ArgumentException.
        return (ECallbackEventType)Enum.Parse(typeof(ECallbackEventType), "CALLBACK_" + name);
    }

    private static void Send(string call, Action send)
    {
        Console.WriteLine("  " + call);
        send();
    }

    /// <summary>
    /// String concatenation prints a null result as an empty string.
    /// </summary>
    private static void Print(string call, object result)
    {
        Console.WriteLine("  " + call + " returned " + result);
    }

    private static void PrintFrame(HostFrameRoot* root)
    {
        // The managed frame is fetched from its root, then its window record is looked up by
        // handle; a null Content prints as "nothing".
        MHostFrame frame = Module1.HostFrameRoot_Get(root);
        WindowRecord window = Engine.GetWindow(frame.GetWindowHandle());
        Console.WriteLine("  host frame shows " + (frame.Content ?? "nothing") + ", shown " + window.Shown + ", enabled " + window.Enabled);
    }
}
