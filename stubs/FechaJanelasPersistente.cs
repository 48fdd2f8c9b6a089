// Stand-in for the companion program FechaJanelasPersistente.exe: Program.Main only checks that it
// sits beside FechaJanelas.exe, and nothing here calls it, so it does nothing.
namespace ralvoNix
{
    static class FechaJanelasPersistente
    {
        static void Main()
        {
        }
    }
}
