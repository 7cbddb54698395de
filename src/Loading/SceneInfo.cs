/*
 * Scene identifiers; by declaration order Menu is 0 and Game is 1.
 */
namespace Features.Loading
{
    public enum SceneInfo
    {
        Menu, Game
    }
}
