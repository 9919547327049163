/*
 * Defines what a title screen page must do: update each tick, returning an action or null to stay;
 * draw with a tint; and finalise when it closes. Also defines the action it can hand back, and a
 * quit confirmation page whose only action is Quit.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Timeslip
{
    /// <summary>
    /// A page the title screen shows in place of its main menu.
    /// </summary>
    interface ISubMenu
    {
        SubMenuAction? Update();
        void Render(SpriteBatch batch, Color tint);
        void Finalise();
    }

    struct SubMenuAction
    {
        public enum Action
        {
            StartLevel,
            Quit
        }

        public Action action;
        /// <summary>
        /// SureQuit passes 0 here, because a quit names no level.
        /// </summary>
        public int level;

        public SubMenuAction(Action action, int level)
        {
            this.action = action;
            this.level = level;
        }
    }

    /// <summary>
    /// Asks before quitting: select quits, back (handled by the title screen) returns.
    /// </summary>
    class SureQuit : ISubMenu
    {
        public SubMenuAction? Update()
        {
            if (Input.ButtonHit(Input.GameButton.MenuSelect, true, true, true))
                return new SubMenuAction(SubMenuAction.Action.Quit, 0);
            // Null means no action this tick, so the page stays up.
            return null;
        }

        public void Render(SpriteBatch batch, Color tint)
        {
            GameTex tex = ContentStore.surequit[0];
            tex.Draw(batch, Global.CentreScreen(), tint, 0, tex.Centre);

            string selectstring = Input.ButtonString(Input.GameButton.MenuSelect);
            string backstring = Input.ButtonString(Input.GameButton.MenuBack);
            // The two prompts sit 160 and 128 pixels above the bottom edge at half the screen
            // width, and each shows whatever key or button its action is bound to.
            Global.DrawString(batch, new Vector2(Global.screenWidth / 2, Global.screenHeight - 160), "PRESS " + selectstring + " TO QUIT", tint, true);
            Global.DrawString(batch, new Vector2(Global.screenWidth / 2, Global.screenHeight - 128), "PRESS " + backstring + " TO RETURN", tint, true);
        }

        /// <summary>
        /// Nothing to release, as this page holds no state.
        /// </summary>
        public void Finalise()
        {
        }
    }
}
