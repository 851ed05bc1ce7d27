// Runs the Android head's assembly in the text launcher on console input.
Stubs.Launcher.Main(typeof(AirPodBatteryMobile.Droid.MainActivity).Assembly, System.Console.In);
