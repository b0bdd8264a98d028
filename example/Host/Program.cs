// The example host: plays the native editor. It reads steps, one a line (an area, an action and
// its values), from the file named on its command line, or from the command line itself with the
// steps split by ';'. It sets up the stand-in engine objects the steps name, calls Module1's
// exports as the editor does, and prints what comes back and what the stand-in host received.
// A step that needs WPF stops under Mono with FileNotFoundException.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

internal static unsafe class Program
{
    private static readonly List<List<string>> s_received = new List<List<string>>();

    private static FLandscapeEditWindow* s_landscape;

    private static FFoliageEditWindow* s_foliage;

    private static NSwarm.FSwarmInterfaceImpl* s_swarm;

    private static int Main(string[] args)
    {
        IEnumerable<string> steps = args.Length == 1 && File.Exists(args[0]) ? File.ReadAllLines(args[0]) : string.Join(" ", args).Split(';');
        foreach (string step in steps.Select(s => s.Trim()).Where(s => s.Length > 0 && !s.StartsWith("#")))
        {
            Console.WriteLine("> " + step);
            string[] words = step.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                Run(words[0], words.Length > 1 ? words[1] : "", words.Skip(2).ToArray());
            }
            catch (FileNotFoundException e)
            {
                Console.WriteLine("  stopped, needs WPF: " + e.Message);
            }
            catch (Exception e)
            {
                Console.WriteLine("  failed: " + e.GetType().Name + ": " + e.Message);
            }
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
        string text = string.Join(" ", values);
        switch (area + " " + action)
        {
            case "landscape open":
                var landscape = new MLandscapeEditWindow();
                s_received.Add(landscape.Received);
                s_landscape = (FLandscapeEditWindow*)Module1.@new((uint)sizeof(FLandscapeEditWindow));
                Engine.ConstructRoot(&s_landscape->WindowControl._handle);
                Module1.LandscapeEditWindowHandle_Assign((msclr.lw*)&s_landscape->WindowControl, landscape);
                break;
            case "landscape tool":
                FString tool = default(FString);
                FString.Assign(&tool, text);
                Module1.LandscapeEditWindow_NotifyCurrentToolChanged(s_landscape, &tool);
                break;
            case "landscape mask":
                Module1.LandscapeEditWindow_NotifyMaskEnableChanged(s_landscape, uint.Parse(text));
                break;
            case "landscape brush":
                Module1.LandscapeEditWindow_NotifyBrushSizeChanged(s_landscape, float.Parse(text));
                break;
            case "landscape components":
                Module1.LandscapeEditWindow_NotifyBrushComponentSizeChanged(s_landscape, int.Parse(text));
                break;
            case "landscape event":
                Module1.LandscapeEditWindow_Send(s_landscape, Event(text));
                break;
            case "landscape close":
                Module1.LandscapeEditWindowHandle_Reset((msclr.lw*)&s_landscape->WindowControl, null);
                Module1.LandscapeEditWindowRoot_Destruct(&s_landscape->WindowControl);
                Module1.delete(s_landscape);
                break;
            case "foliage open":
                var foliage = new MFoliageEditWindow();
                s_received.Add(foliage.Received);
                s_foliage = (FFoliageEditWindow*)Module1.@new((uint)sizeof(FFoliageEditWindow));
                Engine.ConstructRoot(&s_foliage->WindowControl._handle);
                Module1.FoliageEditWindowHandle_Assign((msclr.na*)&s_foliage->WindowControl, foliage);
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
                Module1.FoliageEditWindowHandle_Reset((msclr.na*)&s_foliage->WindowControl, null);
                Module1.FoliageEditWindowRoot_Destruct(&s_foliage->WindowControl);
                Module1.delete(s_foliage);
                break;
            case "welcome show":
                Module1.ShowWelcomeScreen();
                PrintFrame(&Module1.arr->HostFrame);
                break;
            case "welcome event":
                Module1.WelcomeScreen_Send(Module1.arr, Event(text));
                PrintFrame(&Module1.arr->HostFrame);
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
                fixed (char* chars = text)
                {
                    Module1.FInfoMessage_Construct(info, chars);
                    Print("SendMessage", Module1.SwarmInterfaceImpl_SendMessage(s_swarm, (NSwarm.FMessage*)info));
                }
                Module1.delete(info);
                break;
            case "swarm response":
                var response = (NSwarm.FTaskRequestResponse*)Module1.@new((uint)sizeof(NSwarm.FTaskRequestResponse));
                Module1.FTaskRequestResponse_Construct(response, (NSwarm.TTaskRequestResponseType)int.Parse(text));
                Print("SendMessage", Module1.SwarmInterfaceImpl_SendMessage(s_swarm, (NSwarm.FMessage*)response));
                Module1.delete(response);
                break;
            case "swarm log":
                fixed (char* chars = string.Join(" ", values.Skip(2)))
                {
                    Print("Log", Module1.SwarmInterfaceImpl_Log(s_swarm, (NSwarm.TVerbosityLevel)int.Parse(values[0]), Convert.ToUInt32(values[1], 16), chars));
                }
                break;
            case "swarm close":
                Print("CloseConnection", Module1.SwarmInterfaceImpl_CloseConnection(s_swarm));
                break;
            default:
                throw new ArgumentException("unknown step");
        }
    }

    private static ECallbackEventType Event(string name)
    {
        return (ECallbackEventType)Enum.Parse(typeof(ECallbackEventType), "CALLBACK_" + name);
    }

    private static void Print(string call, object result)
    {
        Console.WriteLine("  " + call + " returned " + result);
    }

    private static void PrintFrame(HostFrameRoot* root)
    {
        MHostFrame frame = Module1.cdj(root);
        WindowRecord window = Engine.GetWindow(frame.GetWindowHandle());
        Console.WriteLine("  host frame shows " + frame.Content + ", shown " + window.Shown + ", enabled " + window.Enabled);
    }
}
