using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace Timeslip {
	/// <summary>
	/// Holds one level's map and object lists. The lists are assigned by Level and must be set
	/// before Update or Draw.
	/// </summary>
	class LevelInfo {
		public Map map;
		public List<GameObject> objects;
		public List<Door> doors;
		public List<Exit> exits;
		public List<Coin> coins;
		public Player player;
		public int targetcoins;

		// graphics
		SpriteBatch batch;

		public LevelInfo() {
			batch = new SpriteBatch(Global.graphics.GraphicsDevice);
		}

		public void Update() {
			int i;
			// Count is read on every pass, so objects added during an update are also updated in
			// the same frame.
			for(i = 0; i < objects.Count; i++) {
				objects[i].Update(this);
			}

			for(i = 0; i < doors.Count; i++) {
				doors[i].Update(map);
			}

			map.Update();
		}

		/// <summary>
		/// Used after the level ends: only effect objects keep animating while everything else
		/// stays frozen.
		/// </summary>
		public void UpdateEndBits() {
			for(int i = 0; i < objects.Count; i++) {
				if(objects[i] is Blood || objects[i] is Star || objects[i] is Plasma)
					objects[i].Update(this);
			}

			map.Update();
		}

		public void TimeSlip() {
			int i;
			for(i = 0; i < objects.Count; i++) {
				if(objects[i].TimeSlip()) {
					// Objects whose TimeSlip returns true are removed; i-- stops the next object
					// from being skipped after the shift.
					objects.RemoveAt(i);
					i--;
				}
			}

			for(i = 0; i < doors.Count; i++) {
				doors[i].TimeSlip();
			}

			map.TimeSlip();
		}

		public void Draw() {
			// draw the map
			map.Draw();

			// start sprite drawing
			batch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

			// draw all the objects
			for(int i = 0; i < objects.Count; i++)
				objects[i].Draw(map, batch);

			// end sprite drawing
			batch.End();
		}

		public int CountCoins() {
			int count = 0;

			for(int i = 0; i < coins.Count; i++)
				if(coins[i].Collected) count++;

			return count;
		}
	}
}
