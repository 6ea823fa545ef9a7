/*
 * Implements a fillable save station. A grounded player standing within range holds the right
 * mouse button to move bubbles from their own supply into the point, until it holds ten bubbles
 * per slot. HandleInput handles filling, saving and opening the teleport screen. It also keeps a
 * preview count and a cached list of nearby uncollected keys and power-ups, which Draw turns into
 * fill levels and direction pointers. LoadContent must run before any instance is built, because
 * the constructor and every draw index the static textures by size.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Restibo.DrawingSystem;
using Restibo.ScreenSystem;
using System;
using System.Collections.Generic;

namespace Restibo.Common
{
	public class SavePoint : PhysicsObject
	{
		/// <summary>
		/// Indexed by size minus one, so size must lie between 1 and 7.
		/// </summary>
		private static Texture2D[] saveTextures = new Texture2D[7];

		/// <summary>
		/// Index i holds the art for key number i; Draw looks a key's art up by Key.Number.
		/// </summary>
		private static Texture2D[] keyTextures = new Texture2D[7];

		/// <summary>
		/// Number of bubble slots; capacity is ten bubbles per slot.
		/// </summary>
		private int size;

		/// <summary>
		/// Bubbles already deposited; the point is full at size * 10.
		/// </summary>
		private int Bubbles;

		/// <summary>
		/// Preview count, drawn as a translucent fill ahead of the real one. It grows by one per
		/// tick toward the player's supply while the player is in range, and shrinks by one per
		/// tick after they leave.
		/// </summary>
		private int plusBubbles;

		private GameScreen game;

		/// <summary>
		/// For each slot, X and Y give the bubble's top-left corner measured from the frame's
		/// top-left; Draw reads only these two fields.
		/// </summary>
		private Rectangle[] sourceRect;

		/// <summary>
		/// Cached result of findNearestPowers: slots 0-2 hold keys and slots 3-6 hold power-ups,
		/// and only the first size slots are drawn.
		/// </summary>
		private PowerUp[] Powers;

		private static Texture2D feather;

		private static Texture2D spring;

		private static Texture2D spike;

		private static Texture2D claw;

		private static Texture2D pointer;

		private static Texture2D pCircle;

		/// <summary>
		/// White circles, one per slot, cropped from the bottom up to show each slot's fill level.
		/// </summary>
		private Texture2D[] fillTextures;

		/// <summary>
		/// Ticks left before the next deposit. It is set to 2 after each deposit and counts down
		/// while in range, so holding the button adds one bubble every third tick.
		/// </summary>
		private int inputTimer;

		public int BubbleTotal
		{
			get
			{
				return this.Bubbles;
			}
			set
			{
				this.Bubbles = value;
			}
		}

		public int Size
		{
			get
			{
				return this.size;
			}
		}

		/// <summary>
		/// True only when exactly full; for example, a size-3 point needs 30 bubbles.
		/// </summary>
		public bool Active
		{
			get
			{
				return this.Bubbles == this.size * 10;
			}
		}

		public GameScreen Game
		{
			set
			{
				this.game = value;
			}
		}

		/// <summary>
		/// Pixel size of the frame texture for this point's size.
		/// </summary>
		public Vector2 Dimensions
		{
			get
			{
				return new Vector2(SavePoint.saveTextures[this.size - 1].Width, SavePoint.saveTextures[this.size - 1].Height);
			}
		}

		public SavePoint(GraphicsDevice graphics, Box2DX.Dynamics.World world, Vector2 position, int size, GameScreen game) : base(world)
		{
			this.Position = position;
			this.size = size;
			this.game = game;
			// Both arrays need length size before LoadRectanles fills them.
			this.sourceRect = new Rectangle[size];
			this.fillTextures = new Texture2D[size];
			this.LoadRectanles(graphics);
			Box2DX.Collision.PolygonDef polygonDef = new Box2DX.Collision.PolygonDef();
			// SetAsBox takes half-extents, so the sensor spans the texture width / 50 by the
			// texture height / 50.
			polygonDef.SetAsBox(SavePoint.saveTextures[size - 1].Width / 100f, SavePoint.saveTextures[size - 1].Height / 100f);
			polygonDef.Density = 0f;
			polygonDef.Friction = 0f;
			polygonDef.Restitution = 0f;
			polygonDef.IsSensor = true;
			this.shapes.Add(polygonDef);
		}

		public static void LoadContent(ContentManager content)
		{
			SavePoint.saveTextures[0] = content.Load<Texture2D>("Content//SavePoints//Save1");
			SavePoint.saveTextures[1] = content.Load<Texture2D>("Content//SavePoints//Save2");
			SavePoint.saveTextures[2] = content.Load<Texture2D>("Content//SavePoints//Save3");
			SavePoint.saveTextures[3] = content.Load<Texture2D>("Content//SavePoints//Save4");
			SavePoint.saveTextures[4] = content.Load<Texture2D>("Content//SavePoints//Save5");
			SavePoint.saveTextures[5] = content.Load<Texture2D>("Content//SavePoints//Save6");
			SavePoint.saveTextures[6] = content.Load<Texture2D>("Content//SavePoints//Save7");
			for (int i = 0; i < 7; i++)
			{
				// Key_1 through Key_7 are stored at indices 0 to 6.
				SavePoint.keyTextures[i] = content.Load<Texture2D>("Content//Keys//Key_" + (i + 1));
			}
			SavePoint.pointer = content.Load<Texture2D>("Content//SavePoints//HollowPointer");
			SavePoint.pCircle = content.Load<Texture2D>("Content//SavePoints//PointerCenter");
			SavePoint.feather = content.Load<Texture2D>("Content//Restibo//Feather");
			SavePoint.spring = content.Load<Texture2D>("Content//Restibo//Spring");
			SavePoint.spike = content.Load<Texture2D>("Content//Restibo//Spike");
			SavePoint.claw = content.Load<Texture2D>("Content//Restibo//RestiboClaw");
		}

		/// <summary>
		/// Builds a seven-slot list ranked by straight-line distance from the point. Slots 0-2 hold
		/// the three nearest keys not yet acquired, nearest first; slots 3-6 hold the four nearest
		/// entries from the game data's power-up list. Each candidate goes into the first slot it
		/// beats, later entries shift down one, and the last one drops off. Slots stay null when
		/// there are too few candidates.
		/// </summary>
		private PowerUp[] findNearestPowers()
		{
			PowerUp[] nearest = new PowerUp[7];
			List<PowerUp> dataPowerUps = this.game.Data.PowersUps();
			Key[] keys = this.game.keys;
			for (int i = 0; i < keys.Length; i++)
			{
				Key key = keys[i];
				if (key != null && !key.Acquired)
				{
					// For example, keys at distances 5, 2 and 8, in that order: 5 takes slot 0.
					// Then 2 beats it, so 5 moves to slot 1 and 2 takes slot 0. Finally 8 beats
					// neither and fills slot 2, giving 2, 5, 8.
					if (nearest[0] == null || Vector2.Distance(this.Position, key.Position) < Vector2.Distance(this.Position, nearest[0].Position))
					{
						if (nearest[1] != null)
						{
							nearest[2] = nearest[1];
						}
						if (nearest[0] != null)
						{
							nearest[1] = nearest[0];
						}
						nearest[0] = key;
					}
					else
					{
						if (nearest[1] == null || Vector2.Distance(this.Position, key.Position) < Vector2.Distance(this.Position, nearest[1].Position))
						{
							if (nearest[1] != null)
							{
								nearest[2] = nearest[1];
							}
							nearest[1] = key;
							continue;
						}
						if (nearest[2] == null || Vector2.Distance(this.Position, key.Position) < Vector2.Distance(this.Position, nearest[2].Position))
						{
							nearest[2] = key;
							continue;
						}
					}
				}
			}
			// Power-ups are ranked the same way across slots 3-6, with no acquired check.
			foreach (PowerUp powerUp in dataPowerUps)
			{
				if (nearest[3] == null || Vector2.Distance(this.Position, powerUp.Position) < Vector2.Distance(this.Position, nearest[3].Position))
				{
					if (nearest[5] != null)
					{
						nearest[6] = nearest[5];
					}
					if (nearest[4] != null)
					{
						nearest[5] = nearest[4];
					}
					if (nearest[3] != null)
					{
						nearest[4] = nearest[3];
					}
					nearest[3] = powerUp;
				}
				else
				{
					if (nearest[4] == null || Vector2.Distance(this.Position, powerUp.Position) < Vector2.Distance(this.Position, nearest[4].Position))
					{
						if (nearest[5] != null)
						{
							nearest[6] = nearest[5];
						}
						if (nearest[4] != null)
						{
							nearest[5] = nearest[4];
						}
						nearest[4] = powerUp;
						continue;
					}
					if (nearest[5] == null || Vector2.Distance(this.Position, powerUp.Position) < Vector2.Distance(this.Position, nearest[5].Position))
					{
						if (nearest[5] != null)
						{
							nearest[6] = nearest[5];
						}
						nearest[5] = powerUp;
						continue;
					}
					if (nearest[6] == null || Vector2.Distance(this.Position, powerUp.Position) < Vector2.Distance(this.Position, nearest[6].Position))
					{
						nearest[6] = powerUp;
						continue;
					}
				}
			}
			return nearest;
		}

		/// <summary>
		/// Sets each slot's corner offset and matching circle for the frame of this size. Every
		/// circle is white so Draw can tint it, and any size outside 1-7 sets nothing.
		/// </summary>
		private void LoadRectanles(GraphicsDevice graphics)
		{
			if (this.size <= 3)
			{
				switch (this.size)
				{
				case 1:
					this.sourceRect[0] = new Rectangle(14, 3, 46, 46);
					this.fillTextures[0] = DrawingHelper.CreateCircleTexture(graphics, 23, Color.White);
					break;
				case 2:
					this.sourceRect[0] = new Rectangle(16, 48, 62, 62);
					this.fillTextures[0] = DrawingHelper.CreateCircleTexture(graphics, 32, Color.White);
					this.sourceRect[1] = new Rectangle(42, 2, 32, 32);
					this.fillTextures[1] = DrawingHelper.CreateCircleTexture(graphics, 16, Color.White);
					break;
				case 3:
					this.sourceRect[0] = new Rectangle(31, 105, 18, 18);
					this.fillTextures[0] = DrawingHelper.CreateCircleTexture(graphics, 11, Color.White);
					this.sourceRect[1] = new Rectangle(53, 65, 32, 32);
					this.fillTextures[1] = DrawingHelper.CreateCircleTexture(graphics, 18, Color.White);
					this.sourceRect[2] = new Rectangle(11, 2, 48, 48);
					this.fillTextures[2] = DrawingHelper.CreateCircleTexture(graphics, 25, Color.White);
					break;
				}
			}
			else if (this.size <= 5)
			{
				if (this.size != 4)
				{
					this.sourceRect[0] = new Rectangle(19, 104, 76, 76);
					this.fillTextures[0] = DrawingHelper.CreateCircleTexture(graphics, 39, Color.White);
					this.sourceRect[1] = new Rectangle(2, 73, 28, 28);
					this.fillTextures[1] = DrawingHelper.CreateCircleTexture(graphics, 15, Color.White);
					this.sourceRect[2] = new Rectangle(50, 44, 42, 42);
					this.fillTextures[2] = DrawingHelper.CreateCircleTexture(graphics, 22, Color.White);
					this.sourceRect[3] = new Rectangle(13, 27, 22, 22);
					this.fillTextures[3] = DrawingHelper.CreateCircleTexture(graphics, 13, Color.White);
					this.sourceRect[4] = new Rectangle(49, 2, 8, 8);
					this.fillTextures[4] = DrawingHelper.CreateCircleTexture(graphics, 5, Color.White);
				}
				else
				{
					this.sourceRect[0] = new Rectangle(29, 64, 70, 70);
					this.fillTextures[0] = DrawingHelper.CreateCircleTexture(graphics, 37, Color.White);
					this.sourceRect[1] = new Rectangle(13, 39, 24, 24);
					this.fillTextures[1] = DrawingHelper.CreateCircleTexture(graphics, 14, Color.White);
					this.sourceRect[2] = new Rectangle(73, 20, 39, 39);
					this.fillTextures[2] = DrawingHelper.CreateCircleTexture(graphics, 22, Color.White);
					this.sourceRect[3] = new Rectangle(38, 2, 18, 18);
					this.fillTextures[3] = DrawingHelper.CreateCircleTexture(graphics, 10, Color.White);
				}
			}
			else if (this.size != 6)
			{
				if (this.size == 7)
				{
					this.sourceRect[0] = new Rectangle(22, 214, 110, 110);
					this.fillTextures[0] = DrawingHelper.CreateCircleTexture(graphics, 55, Color.White);
					this.sourceRect[1] = new Rectangle(71, 183, 20, 20);
					this.fillTextures[1] = DrawingHelper.CreateCircleTexture(graphics, 10, Color.White);
					this.sourceRect[2] = new Rectangle(96, 142, 62, 62);
					this.fillTextures[2] = DrawingHelper.CreateCircleTexture(graphics, 31, Color.White);
					this.sourceRect[3] = new Rectangle(74, 145, 14, 14);
					this.fillTextures[3] = DrawingHelper.CreateCircleTexture(graphics, 7, Color.White);
					this.sourceRect[4] = new Rectangle(48, 91, 40, 40);
					this.fillTextures[4] = DrawingHelper.CreateCircleTexture(graphics, 20, Color.White);
					this.sourceRect[5] = new Rectangle(71, 38, 22, 22);
					this.fillTextures[5] = DrawingHelper.CreateCircleTexture(graphics, 11, Color.White);
					this.sourceRect[6] = new Rectangle(62, 3, 12, 12);
					this.fillTextures[6] = DrawingHelper.CreateCircleTexture(graphics, 6, Color.White);
				}
			}
			else
			{
				this.sourceRect[0] = new Rectangle(30, 136, 8, 8);
				this.fillTextures[0] = DrawingHelper.CreateCircleTexture(graphics, 4, Color.White);
				this.sourceRect[1] = new Rectangle(57, 111, 14, 14);
				this.fillTextures[1] = DrawingHelper.CreateCircleTexture(graphics, 8, Color.White);
				this.sourceRect[2] = new Rectangle(80, 115, 26, 26);
				this.fillTextures[2] = DrawingHelper.CreateCircleTexture(graphics, 14, Color.White);
				this.sourceRect[3] = new Rectangle(73, 73, 20, 20);
				this.fillTextures[3] = DrawingHelper.CreateCircleTexture(graphics, 11, Color.White);
				this.sourceRect[4] = new Rectangle(112, 58, 92, 92);
				this.fillTextures[4] = DrawingHelper.CreateCircleTexture(graphics, 46, Color.White);
				this.sourceRect[5] = new Rectangle(63, 3, 52, 52);
				this.fillTextures[5] = DrawingHelper.CreateCircleTexture(graphics, 26, Color.White);
			}
		}

		public void HandleInput(InputState input, Player player)
		{
			// For a full point, refreshes the pointer list whenever saved data has changed or
			// another point was used last, so the pointers drop collected items.
			if (this.game.DataChanged || this.game.LastSavePoint == null || this.game.LastSavePoint != this)
			{
				if (this.Bubbles == this.Size * 10)
				{
					this.Powers = this.findNearestPowers();
				}
			}
			// Range is the distance between the two MPos values, compared with the frame's larger
			// side.
			if (Vector2.Distance(player.MPos, this.MPos) < Math.Max(SavePoint.saveTextures[this.Size - 1].Width, SavePoint.saveTextures[this.Size - 1].Height))
			{
				if (this.Bubbles < this.Size * 10)
				{
					// The preview grows only on ticks when a deposit is allowed, and it is clamped
					// so it never exceeds the player's supply.
					if (this.plusBubbles < player.bubbleAmount && this.inputTimer == 0)
					{
						this.plusBubbles++;
					}
					if (this.plusBubbles > player.bubbleAmount)
					{
						this.plusBubbles = player.bubbleAmount;
					}
					if (this.inputTimer == 0)
					{
						// A deposit needs the right button held, at least one bubble in the
						// player's supply, and the player on the ground.
						if (input.MouseState.RightButton == ButtonState.Pressed && player.bubbleAmount > 0 && player.IsGrounded)
						{
							player.bubbleAmount--;
							this.Bubbles++;
							this.inputTimer = 2;
							// Depositing the last bubble saves at once and records this as the
							// last save point.
							if (this.Bubbles == this.Size * 10)
							{
								Main.audio.PlaySFX("saveptfull");
								this.Powers = this.findNearestPowers();
								this.game.LastSavePoint = this;
								this.game.Data.SaveGameData(this.game.Slot);
							}
						}
					}
					else
					{
						this.inputTimer--;
					}
				}
				else
				{
					// Once the point is full, a fresh right-click (released last tick, pressed
					// now) deactivates the game screen and opens the teleport screen; holding the
					// button does not repeat this.
					if (input.LastMouseState.RightButton == ButtonState.Released && input.MouseState.RightButton == ButtonState.Pressed)
					{
						this.game.State = Screen.ScreenState.Inactive;
						this.game.ScreenManager.AddScreen(new TeleportScreen(this.game));
					}
				}
				// A save happens once on entry, when the point fills (above), and again only after
				// DataChanged is set, so standing here does not write every tick.
				if (this.game.DataChanged || this.game.LastSavePoint == null || this.game.LastSavePoint != this)
				{
					// This block runs whether or not the point is full, so simply reaching a point
					// other than the last one saves the game and marks that point as the last one.
					this.game.LastSavePoint = this;
					this.game.DataChanged = false;
					Main.audio.PlaySFX("save");
					this.game.CreateSaveParticles();
					this.game.Data.SaveGameData(this.game.Slot);
					this.game.Player.saveAni = 40;
				}
			}
			else
			{
				// Out of range, the preview drains one bubble per tick.
				if (this.plusBubbles > 0)
				{
					this.plusBubbles--;
				}
			}
		}

		/// <summary>
		/// Draws each slot's translucent preview fill, then its real fill, then the frame centred
		/// on MPos, then pointers once the point is full.
		/// </summary>
		public override void Draw(SpriteBatch spriteBatch)
		{
			for (int i = 0; i < this.Size; i++)
			{
				if (this.plusBubbles != 0)
				{
					int previewBubbles = this.Bubbles + this.plusBubbles;
					// Caps each slot at ten bubbles. With Bubbles at 14 and plusBubbles at 3, slot
					// 0 previews 10 (full), and slot 1 previews 17 - 10, which is 7 tenths.
					if (this.Bubbles + this.plusBubbles - i * 10 >= 10)
					{
						previewBubbles = (i + 1) * 10;
					}
					// The source rectangle keeps only the bottom fraction of the circle, and the
					// position drops by the height cut away, so the fill rises from the bottom.
					// The origin adds half the frame, so each slot offset is measured from the
					// frame's top-left corner.
					spriteBatch.Draw(this.fillTextures[i], new Vector2(this.fillTextures[i].Width / 2, this.fillTextures[i].Height / 2) + this.MPos + new Vector2(this.sourceRect[i].X, this.sourceRect[i].Y + this.fillTextures[i].Height - this.fillTextures[i].Height * ((previewBubbles - i * 10f) / 10f)), new Rectangle(0, this.fillTextures[i].Height - (int)(this.fillTextures[i].Height * ((previewBubbles - i * 10f) / 10f)), this.fillTextures[i].Width, (int)(this.fillTextures[i].Height * ((previewBubbles - i * 10f) / 10f))), new Color(Color.Black, 150), 0f, new Vector2(this.fillTextures[i].Width / 2 + SavePoint.saveTextures[this.Size - 1].Width / 2, this.fillTextures[i].Height / 2 + SavePoint.saveTextures[this.Size - 1].Height / 2), new Vector2(1f, 1f), SpriteEffects.None, 0f);
				}
				int filledBubbles = this.Bubbles;
				if (this.Bubbles - i * 10 >= 10)
				{
					filledBubbles = (i + 1) * 10;
				}
				// The real fill uses the same cap and crop as the preview, in white.
				spriteBatch.Draw(this.fillTextures[i], new Vector2(this.fillTextures[i].Width / 2, this.fillTextures[i].Height / 2) + this.MPos + new Vector2(this.sourceRect[i].X, this.sourceRect[i].Y + this.fillTextures[i].Height - this.fillTextures[i].Height * ((filledBubbles - i * 10f) / 10f)), new Rectangle(0, this.fillTextures[i].Height - (int)(this.fillTextures[i].Height * ((filledBubbles - i * 10f) / 10f)), this.fillTextures[i].Width, (int)(this.fillTextures[i].Height * ((filledBubbles - i * 10f) / 10f))), Color.White, 0f, new Vector2(this.fillTextures[i].Width / 2 + SavePoint.saveTextures[this.Size - 1].Width / 2, this.fillTextures[i].Height / 2 + SavePoint.saveTextures[this.Size - 1].Height / 2), new Vector2(1f, 1f), SpriteEffects.None, 0f);
			}
			spriteBatch.Draw(SavePoint.saveTextures[this.Size - 1], this.MPos, null, Color.White, 0f, new Vector2(SavePoint.saveTextures[this.Size - 1].Width / 2, SavePoint.saveTextures[this.Size - 1].Height / 2), 1f, SpriteEffects.None, 0f);
			if (this.Active)
			{
				// Computes the list if it was never built or if it has no key in slot 0.
				if (this.Powers == null || this.Powers[0] == null)
				{
					this.Powers = this.findNearestPowers();
				}
			}
			if (this.Active)
			{
				// The pivot sits at the centre of the bottom width-by-width square of the pointer
				// texture.
				Vector2 origin = new Vector2(SavePoint.pointer.Width / 2, SavePoint.pointer.Height - SavePoint.pointer.Width + SavePoint.pointer.Width / 2);
				for (int j = 0; j < this.size; j++)
				{
					if (this.Powers[j] != null)
					{
						Vector2 offset = this.Powers[j].Position - this.Position;
						// Takes the shorter way across a horizontal span of game.Width. For
						// example, with a width of 100, a point at x 10 and a target at x 90 gives
						// +80, which becomes -20 and points left.
						if (Math.Abs(offset.X) > this.game.Width / 2f)
						{
							if (this.Powers[j].Position.X < this.Position.X)
							{
								offset.X += this.game.Width;
							}
							else
							{
								offset.X -= this.game.Width;
							}
						}
						offset.Normalize();
						// Places the icon at a fixed distance: the frame's pixel width divided by
						// SCALE. The drawn position is multiplied by SCALE again.
						offset *= SavePoint.saveTextures[this.Size - 1].Width / GameScreen.SCALE;
						// The pointer and its backing circle are rotated to this direction plus a
						// quarter turn.
						float rotation = (float)Math.Atan2(offset.Y, offset.X);
						spriteBatch.Draw(SavePoint.pCircle, (this.Position + offset) * GameScreen.SCALE, null, new Color(Color.Black, 192), rotation + MathHelper.PiOver2, origin, 0.5f, SpriteEffects.None, 0f);
						if (this.Powers[j] is Feather)
						{
							spriteBatch.Draw(SavePoint.feather, (this.Position + offset) * GameScreen.SCALE, null, Color.White, 0f, new Vector2(SavePoint.feather.Width / 2, SavePoint.feather.Height / 2), 0.5f, SpriteEffects.None, 0f);
						}
						if (this.Powers[j] is Spike)
						{
							spriteBatch.Draw(SavePoint.spike, (this.Position + offset) * GameScreen.SCALE, null, Color.White, 0f, new Vector2(SavePoint.spike.Width / 2, SavePoint.spike.Height / 2), 0.5f, SpriteEffects.None, 0f);
						}
						if (this.Powers[j] is Spring)
						{
							spriteBatch.Draw(SavePoint.spring, (this.Position + offset) * GameScreen.SCALE, null, Color.White, 0f, new Vector2(SavePoint.spring.Width / 2, SavePoint.spring.Height / 2), 0.5f, SpriteEffects.None, 0f);
						}
						if (this.Powers[j] is ClawP)
						{
							spriteBatch.Draw(SavePoint.claw, (this.Position + offset) * GameScreen.SCALE, null, Color.White, 0f, new Vector2(SavePoint.claw.Width / 2, SavePoint.claw.Height / 2), 0.5f, SpriteEffects.None, 0f);
						}
						// Keys are drawn at a smaller scale than the other icons and use the art
						// for their Number.
						if (this.Powers[j] is Key)
						{
							spriteBatch.Draw(SavePoint.keyTextures[((Key)this.Powers[j]).Number], (this.Position + offset) * GameScreen.SCALE, null, Color.White, 0f, new Vector2(SavePoint.keyTextures[((Key)this.Powers[j]).Number].Width / 2, SavePoint.keyTextures[((Key)this.Powers[j]).Number].Height / 2), 0.3f, SpriteEffects.None, 0f);
						}
						// The pointer outline is drawn last, over the icon and the dark circle.
						spriteBatch.Draw(SavePoint.pointer, (this.Position + offset) * GameScreen.SCALE, null, Color.White, rotation + MathHelper.PiOver2, origin, 0.5f, SpriteEffects.None, 0f);
					}
				}
			}
		}

		public override string WriteData()
		{
			// Writes the tag, X, Y and size, one per line; the bubble count is not included.
			string text = "<SavePoint>\n";
			text = text + this.Position.X + "\n";
			text = text + this.Position.Y + "\n";
			text = text + this.Size + "\n";
			return text;
		}
	}
}
