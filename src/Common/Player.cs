/*
 * Controls and draws the player ball on a Box2D circle body: each tick, mouse input makes it walk
 * and jump on the ground, glide, orbit anchors, or hang from a claw. Draw picks a face animation
 * for the current state. HandleInput reads the mouse relative to the camera and converts between
 * pixels and physics units with SENSITIVENESS. It then drives the body through velocities,
 * impulses and distance joints. Claw state is shared by HandleInput, ClawMotion, ActivateClaw and
 * Draw through Hanging, Claw_Location, RelativeClawPos and the chain joint. Upgrade counts set by
 * SetData scale the jump, glide, chain reach and feather particle rate.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Box2DX.Common;
using Box2DX.Dynamics;
using Box2DX.Collision;
using Restibo.ScreenSystem;


namespace Restibo.Common
{
    public class Player : CircleObject
    {
        #region Constants
        /// <summary>
        /// Pixels per physics unit: positions are multiplied by it to draw, and mouse pixel offsets
        /// are divided by it to reach world units.
        /// </summary>
        const float SENSITIVENESS = 50.0f;
        const float CLAW_POWER = 5.0f;
        /// <summary>
        /// Base chain threshold. ClawMotion compares it, plus CHAINLENGTH_INCREMENT per claw
        /// upgrade, against squared distances, so three claws give 9, a reach of 3 units.
        /// </summary>
        const float CHAINLENGTH_START = 6.0f;
        const float CHAINLENGTH_INCREMENT = 1.0f;
        const int MAX_CHARGEAMOUNT = 150;
        public const float START_ORBIT_LENGTH = 3.0f;
        public const float ORBIT_INCREMENT = 0.5f;
        const float MIN_ORBIT_LENGTH = 1.0f;
        const float ORBIT_SPEED = 7.0f;
        /// <summary>
        /// Jump impulse is START_JUMP plus JUMP_INCREMENT per spring upgrade, applied upward.
        /// </summary>
        const float START_JUMP = 7.0f;
        const float JUMP_INCREMENT = 2.0f;
        const float ROCKET_SPEED = 3.0f;
        const float H_MAX_GLIDE_SPEED = 5.0f;
        const float V_MAX_GLIDE_CONSTANT = 1.0f;
        #endregion

        #region Boolean Fields
        private bool isGrounded;
        private bool onMountain;
        private bool hanging;
        private bool inVoid;
        private bool boost;
        private bool charging;
        private bool activeClaw;
        #endregion

        #region Upgrade Fields
        private int chargeAmount;
        public int spikeAmount;
        public int featherAmount;
        public int springAmount;
        public int clawAmount;
        public int bubbleAmount;
        public int totalBubbles;
        #endregion

        #region Anchor Fields
        /// <summary>
        /// One flag per key; checkVictory needs all seven set.
        /// </summary>
        public bool[] KeysAcquired = new bool[7];
        public VoidAnchor nearestAnchor;
        public VoidAnchor orbitingAnchor;
        /// <summary>
        /// AnchorDistance holds this tick's distance to the nearest anchor and oldAnchorDistance
        /// the previous tick's, so HandleInput can tell whether the player is moving away.
        /// </summary>
        public float AnchorDistance;
        public float oldAnchorDistance;
        DistanceJointDef OrbitJointDef;
        /// <summary>
        /// Non-null while attached to an anchor; HandleInput also checks it to block claw
        /// activation during an orbit.
        /// </summary>
        public DistanceJoint orbitJoint;
        #endregion

        #region Claw Fields
        /// <summary>
        /// Claw anchor in physics units, set by ActivateClaw to the body position at the moment of
        /// clawing.
        /// </summary>
        private Vector2 claw_Location = new Vector2(0, 0);
        /// <summary>
        /// Claw position minus body position in physics units, refreshed by ClawMotion; Draw spaces
        /// the chain along it and the release impulse uses it as the launch direction.
        /// </summary>
        private Vector2 RelativeClawPos = new Vector2(0, 0);
        DistanceJointDef distanceJointDef;
        #endregion

        #region Textures
        /// <summary>
        /// Textures are static and shared by every Player; LoadContent fills them.
        /// </summary>
        private static Texture2D body;
        private static Texture2D eyes;
        private static Texture2D claws;
        private static Texture2D chainpiece;
        private static Texture2D feather;
        private static Texture2D happy;
        private static Texture2D look;
        private static Texture2D eek;
        private static Texture2D blink;
        #endregion

        #region Creation
        /// <summary>
        /// LoadContent must have run first, since the static body texture is handed to the base
        /// constructor.
        /// </summary>
        public Player(World world, float density, float friction, float restitution)
            : base(world, body, density, friction, restitution)
        {
            // Box2D never puts this body to sleep, so it keeps simulating while at rest.
            this.BodyDef.AllowSleep = false;
            foreach (ShapeDef shDef in this.shapes)
            {
                // Tagging each shape with the player lets code that holds a shape get back to this
                // object.
                shDef.UserData = this;
            }
        }
        #endregion

        public static void LoadContent(ContentManager content)
        {
            body = content.Load<Texture2D>(@"Content\Restibo\RestiboFull");
            eyes = content.Load<Texture2D>(@"Content\Restibo\RestiboPupils");
            claws = content.Load<Texture2D>(@"Content\Restibo\RestiboClaw");
            chainpiece = content.Load<Texture2D>(@"Content\Restibo\ChainPiece");
            feather = content.Load<Texture2D>(@"Content\Restibo\Feather");
            happy = content.Load<Texture2D>(@"Content\Restibo\RestiboHappy");
            look = content.Load<Texture2D>(@"Content\Restibo\RestiboLookStrip");
            eek = content.Load<Texture2D>(@"Content\Restibo\RestiboEek");
            blink = content.Load<Texture2D>(@"Content\Restibo\RestiboBlinkStrip");
        }

        #region Update
        public override void Update(float dt)
        {
            base.Update(dt);
        }

        /// <summary>
        /// Replaces position and upgrade counts; totalBubbles is left untouched.
        /// </summary>
        public void SetData(Vector2 position, int bubbles, int claws, int feathers, int spikes, int springs)
        {
            this.Position = position;
            bubbleAmount = bubbles;
            clawAmount = claws;
            featherAmount = feathers;
            spikeAmount = spikes;
            springAmount = springs;
        }
        #endregion
        /// <summary>
        /// Ticks until the next feather burst may be emitted.
        /// </summary>
        int particleCoolDown;

        public void AddParticles(ParticleGenerator gen, InputState input)
        {
            // Each component is uniform in [-1, 1).
            Vector2 vel = new Vector2(((float)(rand.NextDouble() * 2) - 1f), ((float)(rand.NextDouble() * 2) - 1));
            if (particleCoolDown == 0)
            {
                // Feathers appear only while gliding: airborne, not hanging, gravity on and right
                // button held.
                if (!Hanging && !isGrounded && !Body.IgnoresGravity && input.MouseState.RightButton == ButtonState.Pressed)
                {
                    gen.addParticle(60, Position, vel / 25, -0.01f, vel.X * vel.Y / 10, 5f, feather, Color.White, SpriteBlendMode.AlphaBlend);
                    vel = new Vector2(((float)(rand.NextDouble() * 2) - 1), ((float)(rand.NextDouble() * 2) - 1));
                    gen.addParticle(60, Position, vel / 25, -0.01f, vel.X * vel.Y / 10, 5f, feather, Color.White, SpriteBlendMode.AlphaBlend);
                    vel = new Vector2(((float)(rand.NextDouble() * 2) - 1), ((float)(rand.NextDouble() * 2) - 1));
                    gen.addParticle(60, Position, vel / 25, -0.01f, vel.X * vel.Y / 10, 5f, feather, Color.White, SpriteBlendMode.AlphaBlend);
                    vel = new Vector2(((float)(rand.NextDouble() * 2) - 1), ((float)(rand.NextDouble() * 2) - 1));
                    gen.addParticle(60, Position, vel / 25, -0.01f, vel.X * vel.Y / 10, 5f, feather, Color.White, SpriteBlendMode.AlphaBlend);
                    vel = new Vector2(((float)(rand.NextDouble() * 2) - 1), ((float)(rand.NextDouble() * 2) - 1));
                    gen.addParticle(60, Position, vel / 25, -0.01f, vel.X * vel.Y / 10, 5f, feather, Color.White, SpriteBlendMode.AlphaBlend);
                }
                // Integer division makes more feathers mean faster bursts: 0 feathers give 7
                // ticks, 1 gives 3, 2 gives 2, 3 to 6 give 1, and 7 or more give 0. The cooldown
                // resets after each check, whether or not feathers were emitted.
                particleCoolDown = 700 / ((featherAmount + 1) * 100);
            }
            else
            {
                --particleCoolDown;
            }
        }

        /// <summary>
        /// Shared by the particle spread and the random blink trigger.
        /// </summary>
        Random rand = new Random();
        #region Draw Image
        public override void Draw(SpriteBatch spriteBatch)
        {
            //Draw Chain And Claw
            Vector2 eyeFields = new Vector2(eyes.Width, eyes.Height) / 2;

            Vector2 hook = new Vector2(chainpiece.Width, chainpiece.Height) / 8;
            if (Hanging)
            {
                // Ten pieces at steps of one eleventh of RelativeClawPos place the chain between
                // the body and the claw without covering either end.
                Vector2 incrementor = RelativeClawPos / 11f;
                for (int i = 1; i < 11; i++)
                {
                    spriteBatch.Draw(chainpiece, Player.SENSITIVENESS * (Position + (incrementor * i)), null, Color.White, this.Angle, eyeFields + hook, MathHelper.Clamp(0.4f, 0f, 1f), SpriteEffects.None, 0);
                }
                // Claw_Location is in physics units, so it is scaled to pixels like Position.
                spriteBatch.Draw(claws, Player.SENSITIVENESS * Claw_Location, null, Color.White, this.Angle, new Vector2(claws.Width / 2, claws.Height / 2), MathHelper.Clamp(1, 0f, 1f), SpriteEffects.None, 0);
            }

            //Draw Body
            Vector2 fields = new Vector2(texture.Width, texture.Height) / 2;

            // Set when any special face was drawn this frame, so the plain body is skipped; the
            // checks run in order happy, save, blink, then eek.
            bool noAni = false;
            // happyAni is a frame countdown set from outside; the happy face shows until it
            // reaches zero.
            if (happyAni > 0)
            {
                this.happyAni--;
                spriteBatch.Draw(happy, SENSITIVENESS * Position, null, Color.White, this.Angle, fields, 1.0f, SpriteEffects.None, 0);
                noAni = true;
            }

            else if (saveAni > 0)
            {
                noAni = true;
                saveAni--;
                // saveAni is read after the decrement. Above 30 the look strip plays forward (39
                // shows frame 1, 31 frame 9). From 30 to 10 it holds frame 9, and below 10 it
                // plays back down to frame 0.
                if (saveAni >= 10 && saveAni <= 30)
                    spriteBatch.Draw(look, SENSITIVENESS * Position, new Rectangle(450, 0, 50, 50), Color.White, this.Angle, fields, 1.0f, SpriteEffects.None, 0);
                else if (saveAni > 30)
                    spriteBatch.Draw(look, SENSITIVENESS * Position, new Rectangle((40 - saveAni) * 50, 0, 50, 50), Color.White, this.Angle, fields, 1.0f, SpriteEffects.None, 0);
                else if (saveAni < 10)
                    spriteBatch.Draw(look, SENSITIVENESS * Position, new Rectangle(saveAni * 50, 0, 50, 50), Color.White, this.Angle, fields, 1.0f, SpriteEffects.None, 0);
            }
            else if (rand.Next(1, 300) == 1 || blinkFrame > 0)
            {
                // A blink starts on a 1-in-299 roll and then runs through 15 frames regardless of
                // later rolls; blinkFrame counts 1 to 15.
                if (blinkFrame < 15)
                    blinkFrame++;

                // Frames 1 to 7 play the strip forward and 8 to 15 play it back, so 8 shows frame
                // 7 and 15 shows frame 0.
                if (blinkFrame <= 7)
                    spriteBatch.Draw(blink, SENSITIVENESS * Position, new Rectangle(blinkFrame * 50, 0, 50, 50), Color.White, this.Angle, fields, 1.0f, SpriteEffects.None, 0);
                else
                    spriteBatch.Draw(blink, SENSITIVENESS * Position, new Rectangle((15 - blinkFrame) * 50, 0, 50, 50), Color.White, this.Angle, fields, 1.0f, SpriteEffects.None, 0);

                // Resetting at 15 ends the blink, so the next one needs a new roll.
                if (blinkFrame == 15)
                    blinkFrame = 0;
                noAni = true;
            }
            else
            {
                // The eek face is triggered by linear speed or angular velocity above 25.
                if (Body.GetLinearVelocity().Length() > 25 || Body.GetAngularVelocity() > 25)
                {
                    if (!Hanging)
                    {
                        // eekFrame climbs one frame per draw to a maximum of 8 and holds there
                        // while speed stays high.
                        if (eekFrame != 8)
                            eekFrame++;
                        spriteBatch.Draw(eek, SENSITIVENESS * Position, new Rectangle(eekFrame * 50, 0, 50, 50), Color.White, this.Angle, fields, 1.0f, SpriteEffects.None, 0);
                        noAni = true;
                    }
                }
                if(!noAni)
                {
                    // Once calm, the eek strip plays back one frame per draw until frame 0, and
                    // then the plain body texture returns.
                    if (eekFrame != 0)
                    {
                        eekFrame--;
                         spriteBatch.Draw(eek, SENSITIVENESS * Position, new Rectangle(eekFrame * 50, 0, 50, 50), Color.White, this.Angle, fields, 1.0f, SpriteEffects.None, 0);
                    }
                    else
                        spriteBatch.Draw(texture, SENSITIVENESS * Position, null, Color.White, this.Angle, fields, 1.0f, SpriteEffects.None, 0);
                }
            }
        }

        /// <summary>
        /// Countdowns set from outside this class that select the happy face and the look animation
        /// in Draw.
        /// </summary>
        public int happyAni;
        public int saveAni;
        int eekFrame = 0;
        int blinkFrame = 0;

        #endregion

        #region Movement
        /// <summary>
        /// Called each tick. Grounded players walk and may jump; airborne ones may start a claw,
        /// orbit an anchor, glide, or steer while hanging. A queued jump is applied last.
        /// </summary>
        public void HandleInput(InputState input)
        {
            bool jump = false;
            float xDif, yDif;
            bool rightButton = false;
            bool click = false;
            // rightButton and click are true only on the tick the button goes from released to
            // pressed, while noclick reflects the current state.
            rightButton = input.LastMouseState.RightButton == ButtonState.Released && input.MouseState.RightButton == ButtonState.Pressed;
            click = input.LastMouseState.LeftButton == ButtonState.Released && input.MouseState.LeftButton == ButtonState.Pressed;
            if (jumpCoolDown > 0)
                --jumpCoolDown;
            bool noclick = input.MouseState.LeftButton == ButtonState.Released;
            if (jumpCoolDown > 0)
                --jumpCoolDown;

            // Mouse coordinates minus the camera offset give world pixels, comparable with the
            // body position scaled by SENSITIVENESS.
            xDif = input.MouseState.X - GameScreen.Camera.X;
            yDif = input.MouseState.Y - GameScreen.Camera.Y;

            Vector2 MousePos = new Vector2(xDif, yDif);
            Vector2 PlayerLoc = Utils.Convert(Body.GetPosition()) * Player.SENSITIVENESS;
            Vector2 RelativePos = new Vector2(xDif - PlayerLoc.X, yDif - PlayerLoc.Y);
            Vector2 Player_to_Mouse = new Vector2(RelativePos.X, 0);
            // Horizontal speed follows the mouse: 160 pixels right of the player gives an x
            // velocity of 2.
            Player_to_Mouse.X /= 80.0f;

            if (IsGrounded)
            {
                // Only x is replaced; the body keeps its vertical velocity.
                Body.SetLinearVelocity(Utils.Convert(new Vector2(Player_to_Mouse.X, Body.GetLinearVelocity().Y)));
                jump = click;
            }
            else
            {

                //Claw follows the Mouse
                if (click && OnMountain && input.MouseState.RightButton != ButtonState.Pressed && orbitJoint == null)
                {
                    // Clawing needs a fresh left click over a mountain, the right button up and no
                    // orbit joint.
                    ActivateClaw();
                }

                //Handle Anchor Point Orbiting
                if (nearestAnchor != null && !Hanging)
                {
                    if (orbitJoint == null)
                    {
                        oldAnchorDistance = AnchorDistance;
                        AnchorDistance = Vector2.Distance(Utils.Convert(nearestAnchor.Body.GetWorldCenter()), Utils.Convert(this.Body.GetWorldCenter()));

                        // Attaching needs the left button held within 1 to 3 units of the anchor,
                        // plus either speed under ORBIT_SPEED or a distance that grew since the
                        // last tick.
                        if (AnchorDistance < 3f && AnchorDistance > 1f && input.MouseState.LeftButton == ButtonState.Pressed)
                        {
                            if (Body.GetLinearVelocity().Length() < Player.ORBIT_SPEED || AnchorDistance > oldAnchorDistance)
                            {
                                orbitingAnchor = nearestAnchor;
                                orbitingAnchor.IsActive = true;
                                OrbitJointDef = new DistanceJointDef();
                                // The distance joint fixes the current separation between anchor
                                // center and player center, so the player swings around the
                                // anchor.
                                OrbitJointDef.Initialize(nearestAnchor.Body, Body, nearestAnchor.Body.GetWorldCenter(), this.Body.GetWorldCenter());
                                orbitJoint = (DistanceJoint)world.CreateJoint(OrbitJointDef);
                                this.Boost = true;
                                Main.audio.PlaySFX("anchor");
                            }
                        }
                    }
                    else
                    {
                        Vec2 vel = Body.GetLinearVelocity();
                        // While attached, speed is raised to at least ORBIT_SPEED along the
                        // current direction so the orbit keeps moving.
                        if (vel.Length() < Player.ORBIT_SPEED)
                        {
                            vel.Normalize();
                            vel.X *= Player.ORBIT_SPEED;
                            vel.Y *= Player.ORBIT_SPEED;
                            Body.SetLinearVelocity(vel);
                        }
                        // Releasing the left button detaches and marks the anchor inactive;
                        // orbitingAnchor itself stays set.
                        if (input.MouseState.LeftButton == ButtonState.Released)
                        {
                            world.DestroyJoint(orbitJoint);
                            OrbitJointDef = null;
                            orbitJoint = null;
                            orbitingAnchor.IsActive = false;
                        }
                    }

                }

                //Handle Gliding
                if (Body.IgnoresGravity && !Hanging)
                {
                    // With gravity off and not hanging, a fresh right click tops speed up to
                    // ROCKET_SPEED along the current heading; faster bodies are left alone.
                    if (rightButton && input.MouseState.LeftButton != ButtonState.Pressed)
                    {
                        Vec2 vel = Body.GetLinearVelocity();
                        if (vel.LengthSquared() < Player.ROCKET_SPEED * Player.ROCKET_SPEED)
                        {
                            vel.Normalize();
                            vel.X *= Player.ROCKET_SPEED;
                            vel.Y *= Player.ROCKET_SPEED;
                            Body.SetLinearVelocity(vel);
                        }

                    }
                }
                else if (!Hanging)
                {
                    if (input.MouseState.RightButton == ButtonState.Pressed && input.MouseState.LeftButton != ButtonState.Pressed && !this.Body.IgnoresGravity)
                    {
                        Vector2 velocity = Utils.Convert(Body.GetLinearVelocity());

                        // Horizontal glide speed follows the mouse, as when walking.
                        velocity.X = Player_to_Mouse.X;
                        // Positive y points down here, since the jump uses negative y. Fall speed
                        // is therefore capped at 5 minus featherAmount: two feathers allow 3, five
                        // allow 0.
                        if (velocity.Y > (5 - this.featherAmount) * V_MAX_GLIDE_CONSTANT)
                            velocity.Y = (5 - this.featherAmount) * V_MAX_GLIDE_CONSTANT;
                        Body.SetLinearVelocity(Utils.Convert(velocity));
                    }
                }
                else
                {

                    // First hanging phase after ActivateClaw: ClawMotion runs, then whatever
                    // velocity it left is rescaled to length 16. activeClaw switches on once a
                    // chain joint exists or the mouse is within 15 pixels of the player on both
                    // axes.
                    if (!activeClaw)
                    {
                        ClawMotion(input);

                        Vec2 v = Body.GetLinearVelocity();
                        v.Normalize();
                        v.X *= 16f;
                        v.Y *= 16f;

                        Body.SetLinearVelocity(v);

                        if (disJoint != null || (System.Math.Abs(RelativePos.X) < 15f && System.Math.Abs(RelativePos.Y) < 15f))
                        {
                            activeClaw = true;
                        }
                    }
                    else
                    {
                        ClawMotion(input);
                    }

                    // Releasing the left button launches the player. Any chain joint is removed,
                    // motion is cleared, and an impulse of RelativeClawPos times CLAW_POWER pushes
                    // toward the claw. A claw 2 units right gives an impulse of 10 to the right,
                    // and spin is set from the product of the offset's x and y.
                    if (noclick)
                    {
                        //No longger Hanging and shoot position


                        if (disJoint != null)
                        {
                            world.DestroyJoint(disJoint);
                            disJoint = null;
                            distanceJointDef = null;
                        }

                        Body.SetLinearVelocity(new Vec2(0, 0));
                        Body.ApplyImpulse(Utils.Convert(RelativeClawPos * Player.CLAW_POWER), Body.GetPosition());
                        Body.SetAngularVelocity(RelativeClawPos.X * RelativeClawPos.Y);
                        RelativeClawPos.X = 0; RelativeClawPos.Y = 0;
                        Hanging = false;
                        activeClaw = false;

                        // Gravity is restored only here, ending the hanging state that
                        // ActivateClaw started.
                        Body.IgnoresGravity = false;


                    }

                }
            }

            // The cooldown blocks another jump until it counts down. IsGrounded is cleared, so
            // later ticks take the airborne path until something sets it again.
            if (jump && jumpCoolDown == 0)
            {
                // Two spring upgrades give an upward impulse of 7 + 2 * 2 = 11.
                Vector2 jumpPower = new Vector2(0, -(Player.START_JUMP + springAmount * Player.JUMP_INCREMENT));
                Body.ApplyImpulse(Utils.Convert(jumpPower), Body.GetPosition());
                jump = false;
                IsGrounded = false;
                jumpCoolDown = 100; // Ticks
            }




        }
        int jumpCoolDown;
        /// <summary>
        /// Chain joint between the body and the ground body; non-null while the chain restricts how
        /// far the player can move from the claw.
        /// </summary>
        DistanceJoint disJoint;

        /// <summary>
        /// Pulls the hanging player toward the mouse with impulses while the chain limits distance
        /// from Claw_Location; HandleInput calls it on every hanging tick.
        /// </summary>
        public void ClawMotion(InputState input)
        {
            float xDif, yDif;
            xDif = input.MouseState.X - GameScreen.Camera.X;
            yDif = input.MouseState.Y - GameScreen.Camera.Y;

            Vector2 MousePos = new Vector2(xDif, yDif);

            Vector2 PlayerLoc = Utils.Convert(Body.GetPosition()) * Player.SENSITIVENESS;
            Vector2 RelativePos = new Vector2(xDif - PlayerLoc.X, yDif - PlayerLoc.Y);

            // Kept in physics units; Draw and the release impulse read it.
            this.RelativeClawPos = new Vector2(Claw_Location.X - Body.GetPosition().X, Claw_Location.Y - Body.GetPosition().Y);


            // Motion is zeroed on each call, so within this tick the player moves only by the
            // impulse applied below.
            Body.SetAngularVelocity(0);
            Body.SetLinearVelocity(new Vec2(0, 0));
            if (input.MouseState.LeftButton == ButtonState.Pressed)
            {
                // Squared distance is compared with 6 plus clawAmount. With no claw upgrades, the
                // joint forms once the player is more than about 2.45 units from the claw.
                if (RelativeClawPos.X * RelativeClawPos.X + RelativeClawPos.Y * RelativeClawPos.Y > Player.CHAINLENGTH_START + Player.CHAINLENGTH_INCREMENT * this.clawAmount && distanceJointDef == null)
                {
                    distanceJointDef = new DistanceJointDef();
                    // Anchored on the ground body at the claw point, the joint holds the player at
                    // its current distance from the claw.
                    distanceJointDef.Initialize(this.Body, world.GetGroundBody(), Body.GetPosition(), Utils.Convert(this.Claw_Location));
                    disJoint = (DistanceJoint)world.CreateJoint(distanceJointDef);
                }

                if (disJoint != null)
                {
                    Vector2 pos = this.Claw_Location * Player.SENSITIVENESS;
                    // Mouse offset from the claw, converted to physics units.
                    Vector2 newLocation = new Vector2(MousePos.X - pos.X, MousePos.Y - pos.Y);
                    newLocation /= Player.SENSITIVENESS;
                    // When the mouse is back within reach, the joint is dropped so the player can
                    // move closer freely.
                    if (newLocation.X * newLocation.X + newLocation.Y * newLocation.Y < Player.CHAINLENGTH_START + Player.CHAINLENGTH_INCREMENT * this.clawAmount)
                    {
                        world.DestroyJoint(disJoint);
                        disJoint = null;
                        distanceJointDef = null;
                    }
                }

                // Within 15 pixels of the mouse on both axes, velocity is zeroed again; the
                // impulse below still applies.
                if (System.Math.Abs(RelativePos.X) < 15f && System.Math.Abs(RelativePos.Y) < 15f)
                {
                    Body.SetLinearVelocity(new Vec2(0, 0));
                }

                // The impulse is half the pixel offset to the mouse, rescaled to length 25 once
                // its squared length passes 500: an offset of 100 pixels gives 50, reduced to 25.
                Vec2 power = Utils.Convert(RelativePos) * 0.5f;
                if (power.LengthSquared() > 500f)
                {
                    power.Normalize();
                    power.X *= 25f;
                    power.Y *= 25f;
                }
                Body.ApplyImpulse(power, Body.GetPosition());

            }

        }

        /// <summary>
        /// Starts hanging: the claw is fixed at the body's current position and gravity is switched
        /// off. activeClaw is cleared so HandleInput runs the first hanging phase.
        /// </summary>
        public void ActivateClaw()
        {
            Hanging = true;
            Body.SetLinearVelocity(new Vec2(0, 0));
            Body.SetAngularVelocity(0);
            Claw_Location = Utils.Convert(Body.GetPosition());
            Body.IgnoresGravity = true;

            activeClaw = false;
            Main.audio.PlaySFX("clawed");
        }

        /// <summary>
        /// True only when all seven keys are acquired.
        /// </summary>
        public bool checkVictory()
        {
            return KeysAcquired[0] && KeysAcquired[1] && KeysAcquired[2] && KeysAcquired[3] && KeysAcquired[4] && KeysAcquired[5] && KeysAcquired[6];
        }

        #endregion

        #region Getters and Setters

        public bool OnMountain
        {
            get { return onMountain; }
            set { onMountain = value; }
        }

        public bool IsGrounded
        {
            // Grounded reads false whenever gravity is off, which covers hanging, and the setter
            // also stores false in that case.
            get { return isGrounded && !Body.IgnoresGravity; }
            set { this.isGrounded = value && !Body.IgnoresGravity; }
        }

        public bool Hanging
        {
            get { return hanging; }
            set { hanging = value; }
        }

        public bool InVoid
        {
            get { return inVoid; }
            set { this.inVoid = value; }
        }

        public bool Charging
        {
            get { return this.charging; }
            set { this.charging = value; }
        }

        public bool Boost
        {
            get { return boost; }
            set { boost = value; }
        }
        
        public Vector2 Claw_Location
        {
            get { return claw_Location; }
            set { claw_Location = value; }
        }
        #endregion
    }
}
