// Stand-in for the AINamesGenerator package: hands on to the first names of the Bogus package.
namespace AINamesGenerator
{
    public static class Utils
    {
        public static string GetRandomName() => new Bogus.DataSets.Name().FirstName();
    }
}
