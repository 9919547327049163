// Stand-in for XNA's Microsoft.Xna.Framework.Net, which MonoGame lacks. The game only names the
// namespace in using lines, so the namespace alone is declared.
namespace Microsoft.Xna.Framework.Net
{
}
