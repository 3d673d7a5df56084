/*
 * Builds a LicenseState by hand with a client that refuses every key, an in-process cache, seven
 * days of grace and the system clock. It refreshes the state with the first command-line argument
 * and prints the decision and state, then wraps the status in a dropdown item.
 */
using BradeZo;
using BradeZo.Example;
using BradeZo.Stubs;
using Microsoft.Extensions.Options;
using Microsoft.Maui.Controls;
using Spinner.MAUI;

// An app injects LicenseState as a singleton; here it is made by hand against the licence-server stand-in.
var state = new LicenseState(
    new RefusingLicenseClient(),
    new MemoryLicenseCache(),
    Options.Create(new LicenseOptions { DeviceId = Environment.MachineName, GraceDays = 7 }),
    TimeProvider.System);
state.Changed += () => Console.WriteLine("Changed");

// FirstOrDefault yields null when no argument is given, and that null is passed on as the key.
var decision = await state.RefreshAsync(args.FirstOrDefault());
Console.WriteLine($"Granted: {decision.Granted}");
Console.WriteLine($"Status: {state.Status}");
Console.WriteLine($"LastServerReachable: {state.LastServerReachable}");
// This is the prefix form of the access reason, asked for modules beginning with EPARAGON_.
Console.WriteLine($"Reason: {state.AccessReasonStartingWith("EPARAGON_")}");

ISpinnerItem item = new SpinnerItem { ImageSource = ImageSource.FromFile("licence.png"), Text = "Licencja", Item = state.Status };
Console.WriteLine($"Spinner item: {item.Text}, {item.ImageSource}, {item.Item}");
