/*
 * Runs an options menu with four rows: graphics set, sound volume, music volume and full screen.
 * Update reads menu input each frame and keeps selected between 0 and 3. It toggles the two switch
 * rows, steps the two volume rows while left or right is held, and always returns null. Render
 * draws each row with its current value and brightens the selected one.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Timeslip
{
	class Options : ISubMenu
	{
		int selected;

		public Options() { }

		public SubMenuAction? Update()
		{
			if(Input.ButtonHit(Input.GameButton.MenuUp))
			{
				Sound.PlaySound("collect");
				if(selected > 0) selected--;
			}
			if(Input.ButtonHit(Input.GameButton.MenuDown))
			{
				Sound.PlaySound("collect");
				if(selected < 3) selected++;
			}

			// On rows 1 and 2 these hits only play the sound; the volume steps come from the held
			// checks below.
			if(Input.ButtonHit(Input.GameButton.MenuRight) || Input.ButtonHit(Input.GameButton.MenuLeft) || Input.ButtonHit(Input.GameButton.MenuSelect))
			{
				Sound.PlaySound("fire");
				switch(selected)
				{
					case 0:
						ContentStore.NewGfx = !ContentStore.NewGfx;
						// Message texts are chosen from the graphics setting when built, so they
						// are rebuilt right after the switch.
						Message.CreateMessages();
						break;
					case 3:
						// fullscreen
						Global.graphics.ToggleFullScreen();
						break;
				}
			}

			float soundvol = Sound.SoundVolume;
			float musicvol = Sound.MusicVolume;

			// The extra arguments make this fire every frame the button is held, so volume
			// changes in steps of 0.01 per frame and is clamped to 0 to 1.
			if(Input.ButtonHit(Input.GameButton.MenuRight, true, false))
			{
				switch(selected)
				{
					case 1:
						// sound
						soundvol += 0.01f;
						if(soundvol > 1f) soundvol = 1f;
						Sound.SoundVolume = soundvol;
						break;
					case 2:
						// music
						musicvol += 0.01f;
						if(musicvol > 1f) musicvol = 1f;
						Sound.MusicVolume = musicvol;
						break;
				}
			}

			if(Input.ButtonHit(Input.GameButton.MenuLeft, true, false))
			{
				switch(selected)
				{
					case 1:
						// sound
						soundvol -= 0.01f;
						if(soundvol < 0f) soundvol = 0f;
						Sound.SoundVolume = soundvol;
						break;
					case 2:
						// music
						musicvol -= 0.01f;
						if(musicvol < 0f) musicvol = 0f;
						Sound.MusicVolume = musicvol;
						break;
				}
			}

			return null;
		}

		public void Render(SpriteBatch batch, Color tint)
		{
			// graphics
			Color fade;
			// Each row's label starts here, its value sits 64 right and 32 down, and the next row
			// is 96 further down.
			Vector2 pos = new Vector2(160, 192);
			fade = GetColor(tint, selected == 0);
			Global.DrawString(batch, pos, "Graphics", fade, false);

			Vector2 sel = pos + new Vector2(64, 32);
			if(ContentStore.NewGfx) Global.DrawString(batch, sel, "Updated", fade, false);
			else Global.DrawString(batch, sel, "Original", fade, false);

			pos.Y += 96;

			// sound volume
			fade = GetColor(tint, selected == 1);
			// Shown as a whole percentage by truncation, so a volume of 0.509 reads 50.
			int level = (int)(Sound.SoundVolume * 100);
			Global.DrawString(batch, pos, "Sound volume", fade, false);

			sel = pos + new Vector2(64, 32);
			Global.DrawString(batch, sel, level.ToString(), fade, false);

			pos.Y += 96;

			// music volume
			fade = GetColor(tint, selected == 2);
			level = (int)(Sound.MusicVolume * 100);
			Global.DrawString(batch, pos, "Music volume", fade, false);

			sel = pos + new Vector2(64, 32);
			Global.DrawString(batch, sel, level.ToString(), fade, false);

			pos.Y += 96;

			// full screen
			fade = GetColor(tint, selected == 3);
			Global.DrawString(batch, pos, "Full screen", fade, false);

			sel = pos + new Vector2(64, 32);
			if(Global.graphics.IsFullScreen) Global.DrawString(batch, sel, "Yes", fade, false);
			else Global.DrawString(batch, sel, "No", fade, false);

			pos.Y += 96;

			// press button to return
			string key = Input.ButtonString(Input.GameButton.MenuBack);
			Global.DrawString(batch, new Vector2(Global.screenWidth / 2, Global.screenHeight - 128), "PRESS " + key + " TO RETURN", tint, true);
		}

		Color GetColor(Color tint, bool selected)
		{
			// The alpha comes from tint, so every row follows the caller's transparency; only the
			// grey level marks the selection.
			if(selected) return new Color(255, 255, 255, (int) tint.A);
			else return new Color(128, 128, 128, (int) tint.A);
		}

		/// <summary>
		/// Saves the progress along with the graphics choice.
		/// </summary>
		public void Finalise()
		{
			// save new graphics setting
			SaveGame.Save();
		}
	}
}
