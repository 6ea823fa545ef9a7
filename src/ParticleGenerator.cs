/*
 * Runs fixed pools of sprite particles in two sets, one drawn with alpha blending and one
 * additive. All particles are made up front, and each set keeps a queue of free ones. addParticle
 * takes from the matching queue and fills in motion and fade values, Update advances every live
 * particle and requeues it when its life runs out, and Draw renders both sets, switching the
 * sprite batch's blend mode between them. Update and Draw treat a particle as live only while its
 * life is above zero.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Box2DX.Dynamics;
using Restibo.ScreenSystem;
namespace Restibo
{
    public class ParticleGenerator
    {
        /// <summary>
        /// One particle's state; Update applies dir, rotIncrement, scaIncrement and alphaDecrement
        /// once per call, and life counts the calls left.
        /// </summary>
        private class Particle
        {
            public Vector2 pos, dir, origin;
            public Texture2D texture;
            public Color color;
            public float rotation;
            public float scale;
            public float alpha;
            public float rotIncrement, scaIncrement, alphaDecrement;
            public int life;
        }
        Particle[] AlphaParticles;
        /// <summary>
        /// Free alpha particles; the array holds every alpha particle, live or not, so Update and
        /// Draw walk the whole array.
        /// </summary>
        Queue<Particle> inactiveAlphaParticles;

        Particle[] AdditiveParticles;
        Queue<Particle> inactiveAdditiveParticles;
        Random randGen;
        /// <summary>
        /// maxAlpha and maxAdditive fix the pool sizes; no particles are created after this.
        /// </summary>
        public ParticleGenerator(int maxAlpha, int maxAdditive)
        {
            //Initialize the data structures
            AlphaParticles = new Particle[maxAlpha];
            inactiveAlphaParticles = new Queue<Particle>(maxAlpha);

            AdditiveParticles = new Particle[maxAdditive];
            inactiveAdditiveParticles = new Queue<Particle>(maxAdditive);
            randGen = new Random();

            for (int i = 0; i < maxAlpha; i++)
            {
                AlphaParticles[i] = new Particle();
                inactiveAlphaParticles.Enqueue(AlphaParticles[i]);
            }
            for (int i = 0; i < maxAdditive; i++)
            {
                AdditiveParticles[i] = new Particle();
                inactiveAdditiveParticles.Enqueue(AdditiveParticles[i]);
            }
        }

        public void addParticle(int life, Vector2 pos, Vector2 dir, Texture2D texture, Color color)
        {
            // A full pool drops the request rather than growing or reusing a live particle.
            if (inactiveAlphaParticles.Count == 0)
                return;
            // This overload always uses the alpha set and sets no rotation, growth or fade, so the
            // particle drifts unchanged for life updates.
            Particle p = inactiveAlphaParticles.Dequeue();
            p.pos = pos;
            p.life = life;
            p.dir = dir;
            p.texture = texture;
            p.color = color;
            p.alpha = color.A;
            // Origin at the texture's centre, so the particle rotates and scales about it; integer
            // division drops half a pixel on odd sizes.
            p.origin = new Vector2(texture.Width / 2, texture.Height / 2);
            p.rotation = 0;
            p.scale = 1.0f;
            p.rotIncrement = p.scaIncrement = p.alphaDecrement = 0;
        }
        public void addParticle(int life, Vector2 pos, Vector2 dir,  float scaleInc, float rotationInc,float alpha, Texture2D texture, Color color, SpriteBlendMode blending)
        {
            Particle p;
            // Additive particles come from their own pool; any other blend mode uses the alpha
            // pool.
            if (blending == SpriteBlendMode.Additive)
            {
                if (inactiveAdditiveParticles.Count == 0)
                    return;
                p = inactiveAdditiveParticles.Dequeue();
            }
            else
            {
                if (inactiveAlphaParticles.Count == 0)
                    return;
                p = inactiveAlphaParticles.Dequeue();
            }
            p.pos = pos;
            p.life = life;
            p.dir = dir;
            p.texture = texture;
            p.color = color;
            p.alpha = color.A;
            p.origin = new Vector2(texture.Width / 2, texture.Height / 2);
            p.rotIncrement = rotationInc;
            p.scaIncrement = scaleInc;
            p.alphaDecrement = alpha;

            // Starts at a random angle from 0 to just under 6.28 radians, about one full turn, at
            // scale 1; the alpha argument is the amount faded per update.
            p.rotation = (float)(randGen.NextDouble() * 6.28);
            p.scale = 1.0f;
        }
        public void addParticle(int life, Vector2 pos, Vector2 dir, float scale, float rotation, float rotationInc, float scaleInc,float alpha, Texture2D texture, Color color, SpriteBlendMode blending)
        {
            Particle p;
            if (blending == SpriteBlendMode.Additive)
            {
                if (inactiveAdditiveParticles.Count == 0) 
                    return;
                p = inactiveAdditiveParticles.Dequeue();
            }
            else
            {
                if (inactiveAlphaParticles.Count == 0)
                    return;
                p = inactiveAlphaParticles.Dequeue();
            }
            p.pos = pos;
            p.life = life;
            p.dir = dir;
            p.texture = texture;
            p.color = color;
            p.alpha = color.A;
            p.origin = new Vector2(texture.Width/2,texture.Height / 2);
            p.rotation = rotation;
            p.scale = scale;
            p.rotIncrement = rotationInc;
            p.scaIncrement = scaleInc;
            p.alphaDecrement = alpha;
        }
        public void Update()
        {
            foreach (Particle p in AdditiveParticles)
            {
                if (p.life > 0)
                {
                    p.pos += p.dir;
                    p.life--;
                    p.rotation += p.rotIncrement;
                    p.scale += p.scaIncrement;
                    p.alpha -= p.alphaDecrement;
                    // Alpha stays between 0 and 254; starting at 200 with a decrement of 10 it
                    // reaches 0 after 20 updates, and a negative decrement brightens it up to 254.
                    if (p.alpha < 0) p.alpha = 0;
                    if (p.alpha > 254) p.alpha = 254;
                    // Only the step that brings life to zero requeues the particle, so it returns
                    // to its queue once per use.
                    if (p.life == 0)
                        inactiveAdditiveParticles.Enqueue(p);
                }
            }
            foreach (Particle p in AlphaParticles)
            {
                if (p.life > 0)
                {
                    p.pos += p.dir;
                    p.life--;
                    p.rotation += p.rotIncrement;
                    p.scale += p.scaIncrement;
                    p.alpha -= p.alphaDecrement;
                    if (p.alpha < 0) p.alpha = 0;
                    if (p.alpha > 254) p.alpha = 254;
                    if (p.life == 0)
                        inactiveAlphaParticles.Enqueue(p);
                }
            }
        }
        public void Draw(SpriteBatch spriteBatch, Vector2 camera)
        {
            foreach (Particle p in AlphaParticles)
            {
                if (p.life > 0)
                {
                    // Positions are in world units and are multiplied by GameScreen.SCALE; alpha
                    // particles go into whatever batch the caller has begun.
                    spriteBatch.Draw(p.texture,
                        p.pos * GameScreen.SCALE,
                        null,
                        new Color(p.color, (byte)p.alpha),
                        p.rotation,
                        p.origin,
                        p.scale,
                        SpriteEffects.None,
                        0);
                }
            }
            // Additive particles get a batch of their own, translated by the camera like the
            // world layer, which is then begun again for what is drawn after them.
            spriteBatch.End();
            spriteBatch.Begin(SpriteBlendMode.Additive, SpriteSortMode.Immediate, SaveStateMode.None, Matrix.CreateTranslation(camera.X, camera.Y, 0));
            foreach (Particle p in AdditiveParticles)
            {
                if (p.life > 0)
                    spriteBatch.Draw(p.texture, p.pos * GameScreen.SCALE, null, new Color(p.color, (byte)p.alpha), p.rotation, p.origin, p.scale, SpriteEffects.None, 0);
            }
            spriteBatch.End();
            // Leaves an immediate alpha-blend batch open with the camera translation, which the
            // caller must End, so Draw belongs between the caller's Begin and End.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None, Matrix.CreateTranslation(camera.X, camera.Y, 0));
        }
    }
}
