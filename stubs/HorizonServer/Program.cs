// Stand-in for the Horizon server (the app's remote REST server): the server replacement on loopback.
// Start: dotnet run --project stubs/HorizonServer -- --urls http://127.0.0.1:5080
namespace HorizonServer
{
    public class Program
    {
        public static void Main(string[] args)
        {
            ServerHost.Create(args).Run();
        }
    }
}
