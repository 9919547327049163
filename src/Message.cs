/*
 * Shows one of 24 three-line, twenty-character messages, animating each letter in along a
 * shrinking spiral and then back out. For every letter slot, messlet holds an angle and a radius.
 * StartMessage clears the slots and launches the first letter, Update moves each launched letter
 * and launches the next after a fixed number of steps, and Draw places each visible letter at its
 * radius from its grid cell. When the last letter lands, Update flips to the leaving phase and the
 * letters spiral out in the same order. CreateMessages must run again after the graphics set
 * changes, because some texts depend on it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

namespace Timeslip
{
	class Message
	{
		// the text
		static string[][] messages;
		/// <summary>
		/// Indexed [row][column][0 for angle, 1 for radius]; a radius of 255 marks a letter not yet
		/// shown.
		/// </summary>
		static int[][][] messlet;
		/// <summary>
		/// Index into messages of the text being shown, so it must be 0 to 23.
		/// </summary>
		static int message;

		// fade in/out
		static int inout; // 0=appear, 1=disappear

		// graphics
		static SpriteBatch batch;

		// initialise
		static Message()
		{
			// Three rows of twenty slots, matching the three twenty-character strings each message
			// holds.
			messlet = new int[3][][];
			for(int i=0; i<3; i++)
			{
				messlet[i] = new int[20][];
				for(int j=0; j<20; j++)
				{
					messlet[i][j] = new int[2];
				}
			}

			// Clear runs here so Draw shows nothing before the first StartMessage; the SpriteBatch
			// needs Global.graphics to exist when Message is first touched.
			CreateMessages();
			Clear();

			batch = new SpriteBatch(Global.graphics.GraphicsDevice);
		}

		public static void CreateMessages()
		{
			// pick out a string of
			// 20 chars per line
			// 48-57 = 0-9
			// 97-122 = a-z

			// array of messages
			messages = new string[24][];

			// each message is array of 3 strings (1 per line of screen)
			for(int i=0; i<24; i++)
			{
				messages[i] = new string[3];
			}

			// message 0
			messages[0][0] = "  collect ** coins  ";
			messages[0][1] = " and reach the exit ";
			messages[0][2] = "                    ";

			// message 1
			messages[1][0] = "  you need to find  ";
			messages[1][1] = "     more coins     ";
			messages[1][2] = "                    ";

			// message 2
			messages[2][0] = "you collided with an";
			messages[2][1] = " earlier version of ";
			messages[2][2] = "      yourself      ";

			// message 3
			messages[3][0] = " you got shot by an ";
			messages[3][1] = " earlier version of ";
			messages[3][2] = "      yourself      ";

			// message 4
			messages[4][0] = " an earlier version ";
			messages[4][1] = "    of yourself     ";
			messages[4][2] = "      got shot      ";

			// message 5
			messages[5][0] = " you were killed by ";
			messages[5][1] = "      a goblin      ";
			messages[5][2] = "                    ";

			// message 6
			messages[6][0] = " an earlier version ";
			messages[6][1] = "  of yourself was   ";
			messages[6][2] = " killed by a goblin ";

			// message 7
			messages[7][0] = " an electric sphere ";
			messages[7][1] = "     zapped you     ";
			messages[7][2] = "                    ";

			// message 8
			messages[8][0] = " a stinger impaled  ";
			messages[8][1] = "        you         ";
			messages[8][2] = "                    ";

			// message 9
			messages[9][0] = " shoot the targets  ";
			messages[9][1] = "   but avoid the    ";
			messages[9][2] = "  electric sphere   ";

			// message 10
			messages[10][0] = "  you were impaled  ";
			messages[10][1] = "  by a spike ball   ";
			messages[10][2] = "                    ";

			// message 11
			messages[11][0] = "  a past echo got   ";
			messages[11][1] = " impaled on a spike ";
			messages[11][2] = "        ball        ";

			// message 12
			messages[12][0] = "  shoot the spike   ";
			messages[12][1] = " balls to make them ";
			messages[12][2] = "        move        ";

			// message 13
			messages[13][0] = "                    ";
			messages[13][1] = " a robot killed you ";
			messages[13][2] = "                    ";

			// message 14
			messages[14][0] = "  a robot killed a  ";
			messages[14][1] = "  past version of   ";
			messages[14][2] = "      yourself      ";

			// message 15
			messages[15][0] = "      a bouncer     ";
			messages[15][1] = "    squished you    ";
			messages[15][2] = "                    ";

			// message 16
			messages[16][0] = " your almost at the ";
			messages[16][1] = "         end        ";
			messages[16][2] = "     keep going     ";

			// message 17
			messages[17][0] = "stand on the switch ";
			messages[17][1] = "  to open the door  ";
			messages[17][2] = "                    ";

			// message 18
			messages[18][0] = " watch out for your ";
			messages[18][1] = "past self doing just";
			messages[18][2] = "    what you did    ";

			// message 19
			messages[19][0] = "now that the door is";
			messages[19][1] = "  open you can get  ";
			messages[19][2] = "      through       ";

			// message 20
			messages[20][0] = "   hold down " + Input.ButtonString(Input.GameButton.FastFwd) + " to   ";
			messages[20][1] = "make time run faster";
			messages[20][2] = "                    ";

			// message 21
			messages[21][0] = " destroy the plasma ";
			messages[21][1] = "  space time relay  ";
			messages[21][2] = " and end the cycle  ";

			// message 22
			messages[22][0] = "   a regeneration   ";
			messages[22][1] = " cradle killed you  ";
			messages[22][2] = "                    ";

			// message 23
			messages[23][0] = "  the plasma relay  ";
			messages[23][1] = " atomizes your body ";
			messages[23][2] = "                    ";

			// These replacements run only when the updated set is active, so calling
			// CreateMessages again after a toggle restores the plain texts for the original set.
			if(ContentStore.NewGfx)
			{
				messages[5][1] =  "      a gnome       ";
				messages[6][2] =  " killed by a gnome  ";
				messages[7][0] =  " an electric gnome  ";
				messages[8][0] =  "  a balloon gnome   ";
				messages[9][2] =  "   electric gnome   ";
				messages[13][0] = " a unicycling gnome ";
				messages[13][1] = "     killed you     ";
				messages[14][0] = " a unicycling gnome ";
				messages[14][1] = "   killed a past    ";
				messages[14][2] = "version of yourself ";
				messages[21][0] = " destroy the space  ";
				messages[21][1] = "    time flower     ";
				messages[21][2] = " and end the cycle  ";
				messages[23][0] = "   the space time   ";
				messages[23][1] = "  flower atomizes   ";
				messages[23][2] = "     your body      ";
			}
		}

		public static void StartMessage(int message)
		{
			Clear();
			// Only the first letter is launched here, at angle 0 and radius 160; Update launches
			// the rest one by one.
			messlet[0][0][0] = 0;
			messlet[0][0][1] = 160;
			Message.message = message;
			inout = 0;
		}

		public static void NumCoins(int count)
		{
			// Rewrites message 0 with a two-digit count, so 5 shows as "05" and the row stays
			// twenty characters long.
			messages[0][0] = "  collect " + count.ToString("00") + " coins  ";
			StartMessage(0);
		}

		public static void Clear()
		{
			for(int row=0; row<3; row++)
			{
				for(int letter=0; letter<20; letter++)
				{
					// Only the radius is reset; 255 hides the letter in Draw and makes Update skip
					// it until it is launched.
					messlet[row][letter][1] = 255;
				}
			}
		}

		public static void Update()
		{
			int row, letter;

			if(inout==0)
			{
				for(row=0; row<3; row++)
				{
					for(letter=0; letter<20; letter++)
					{
						// Slots still at 255 wait for launch and slots at 0 have landed; neither
						// moves.
						if(messlet[row][letter][1] == 255) continue;
						if(messlet[row][letter][1] == 0) continue;

						// The angle wraps within 0 to 4095, one turn in the DJsin and DJcos angle
						// units.
						if((messlet[row][letter][0] -= 100) < 0)
							messlet[row][letter][0] += 4096;

						// Radius drops 5 per call. A letter launched at 160 reaches 130 after six
						// calls and then starts the next slot, landing at 0 after 32 calls in all.
						// The next slot is the following column or, after column 19, the start of
						// the next row.
						if((messlet[row][letter][1] -= 5) == 130)
						{
							if(row == 2 && letter == 19) continue;

							if(letter == 19)
							{
								messlet[row + 1][0][0] = 0;
								messlet[row + 1][0][1] = 160;
							}
							else
							{
								messlet[row][letter + 1][0] = 0;
								messlet[row][letter + 1][1] = 160;
							}
						}
					}
				}

				// The final slot is the last to land, so once it reaches 0 every letter is in
				// place and the fly-out begins from the first letter at angle 1024, radius 5.
				if(messlet[2][19][1] == 0)
				{
					inout = 1;

					messlet[0][0][0] = 1024;
					messlet[0][0][1] = 5;
				}
			}
			else
			{
				for(row=0; row<3; row++)
				{
					for(letter=0; letter<20; letter++)
					{
						// In this phase, 0 marks a letter not yet sent away, and 160 or more marks
						// one that has finished, including any hidden at 255.
						if(messlet[row][letter][1] == 0) continue;
						if(messlet[row][letter][1] >= 160) continue;

						if((messlet[row][letter][0] -= 100) < 0)
							messlet[row][letter][0] += 4096;

						// Radius grows 5 per call. A letter starting at 5 hands over to the next
						// at 30 after five calls, and stops moving once it reaches 160, where it
						// is still drawn.
						if((messlet[row][letter][1] += 5) == 30)
						{
							if(row == 2 && letter == 19) continue;

							if(letter == 19)
							{
								messlet[row + 1][0][0] = 1024;
								messlet[row + 1][0][1] = 5;
							}
							else
							{
								messlet[row][letter + 1][0] = 1024;
								messlet[row][letter + 1][1] = 5;
							}
						}
					}
				}
			}
		}

		public static void Draw()
		{
			// start sprite drawing
			batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

			for(int row=0; row<3; row++)
			{
				int letter;
				for(int col=0; col<20; col++)
				{
					if(messlet[row][col][1] == 255) continue;

					// Draw reads twenty characters from each row, so every row string must be at
					// least twenty long.
					letter = messages[message][row][col];

					// Digits map to 26 to 35 so DrawLetter sends them to the digits strip, for
					// example 55 becomes 33 and draws digits frame 7. Lowercase letters map to
					// font frames 0 to 25. Any other character, spaces included, draws nothing but
					// still takes part in the timing.
					if(letter > 47 && letter < 58)
					{
						DrawLetter(letter - 22, col * 32, row * 32, messlet[row][col][0], messlet[row][col][1]);
						continue;
					}

					if(letter > 96 && letter < 123)
					{
						DrawLetter(letter - 97, col * 32, row * 32, messlet[row][col][0], messlet[row][col][1]);
						continue;
					}
				}
			}

			// end sprite drawing
			batch.End();
		}

		public static void DrawLetter(int letter, int x, int y, int angle, int radius)
		{
			// offset for screen resolution
			x += ((Global.screenWidth - 640) / 2);
			// The grid is centred on screen as a 640 by 128 block; twenty 32-pixel columns fill
			// the 640.
			y += ((Global.screenHeight - 128) / 2);

			// calculate offset
			Vector2 off = Vector2.Zero;
			off.X = x + ((2.5f * radius) * Global.DJsin(angle));
			// The letter sits 2.5 pixels out from its cell per unit of radius, so radius 160 puts
			// it 400 pixels away and radius 0 exactly on its cell.
			off.Y = y + ((2.5f * radius) * Global.DJcos(angle));

			// draw the letter
			GameTex tex;
			if(letter < 26) tex = ContentStore.gfx.font[letter];
			else
			{
				tex = ContentStore.gfx.digits[letter - 26];
			}

			tex.Draw(batch, off, Color.White);
		}
	}
}
