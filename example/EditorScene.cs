// The map editor scene ("MapGenerate").
namespace Host
{
    public static partial class Scenes
    {
        static void BuildEditor()
        {
            throw new System.NotSupportedException("the map editor scene is not built yet");
        }
    }
}
