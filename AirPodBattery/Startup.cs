/*
 * Extends Shiny's startup to register the Bluetooth LE client services in the dependency-injection
 * container.
 */
using Microsoft.Extensions.DependencyInjection;
using Shiny;
using Shiny.BluetoothLE;

namespace AirPodBattery
{
    public class Startup : ShinyStartup
    {
        public override void ConfigureServices(IServiceCollection services)
        {
            services.UseBleClient();
        }
    }
}
