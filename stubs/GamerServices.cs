// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices, which MonoGame lacks: the profile
// sign-in and marketplace services. Signing in signs in one local profile, which may not purchase
// content. The marketplace sells nothing, so the game stays in trial mode; only a test's own call
// may set SimulateTrialMode otherwise.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get { return false; } }
    }

    public class SignedInGamer
    {
        public SignedInGamer(PlayerIndex playerIndex)
        {
            PlayerIndex = playerIndex;
            Privileges = new GamerPrivileges();
        }

        public PlayerIndex PlayerIndex { get; private set; }
        public GamerPrivileges Privileges { get; private set; }
    }

    public class SignedInGamerCollection : List<SignedInGamer>
    {
        public SignedInGamer this[PlayerIndex index]
        {
            get { return Find(gamer => gamer.PlayerIndex == index); }
        }
    }

    public static class Gamer
    {
        public static readonly SignedInGamerCollection SignedInGamers = new SignedInGamerCollection();
    }

    public static class Guide
    {
        public static bool SimulateTrialMode = true;

        public static bool IsTrialMode { get { return SimulateTrialMode; } }

        // No system dialog is ever drawn over the game.
        public static bool IsVisible { get { return false; } }

        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            if (Gamer.SignedInGamers[PlayerIndex.One] == null)
                Gamer.SignedInGamers.Add(new SignedInGamer(PlayerIndex.One));
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
        }
    }
}
