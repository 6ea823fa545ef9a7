/*
 * Draws a layered sky backdrop that moves with the camera. LoadContent loads the star, cloud,
 * hill, sun and moon textures and scatters star and cloud positions at random across fixed
 * horizontal slices and height bands. Draw then renders hills, sun, moon, stars and clouds, each
 * offset by a fraction of camera.X so they move at their own rate against the foreground.
 * LoadContent must run before Draw, because Draw reads the textures and positions it fills in. The
 * rot field carries state between frames: each Draw advances it, which spins the sun and moon and
 * makes the stars rock.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Restibo.Common
{
    public class ParallaxLayer
    {
        Texture2D[] stars = new Texture2D[7];
        Texture2D[] clouds = new Texture2D[6];

        Texture2D hill1, hill2, sun, moon;
        /// <summary>
        /// Angle in radians that grows by 0.01 at the end of every Draw call, so spin speed follows
        /// how often Draw is called rather than elapsed time.
        /// </summary>
        float rot;

        /// <summary>
        /// Star positions for five height bands. Entry i gets an X inside its own slice of equal
        /// width, so stars spread evenly rather than clumping. The slices span 7×4500 = 31500 for
        /// layer3 and 28×1250 = 35000 for layer7. Higher layer numbers use more negative Y, which
        /// is higher on screen, and hold more stars.
        /// </summary>
        Vector2[] layer3 = new Vector2[7];
        Vector2[] layer4 = new Vector2[14];
        Vector2[] layer5 = new Vector2[14];
        Vector2[] layer6 = new Vector2[21];
        Vector2[] layer7 = new Vector2[28];

        /// <summary>
        /// Cloud positions, seven per cloud texture. They use the same 4500-wide X slices as
        /// layer3, but any Y from -32000 to -4000, so clouds can appear across every star band.
        /// </summary>
        Vector2[] cloud1 = new Vector2[7];
        Vector2[] cloud2 = new Vector2[7];
        Vector2[] cloud3 = new Vector2[7];
        Vector2[] cloud4 = new Vector2[7];
        Vector2[] cloud5 = new Vector2[7];
        Vector2[] cloud6 = new Vector2[7];

        public void LoadContent(ContentManager content)
        {
            // Asset names are numbered from 1, so stars[i] holds Star(i+1) and clouds[i] holds
            // Cloud(i+1).
            for (int i = 0; i < 7; i++)
                stars[i] = content.Load<Texture2D>("Content//Parallax//Star" + (i + 1));
            for (int i = 0; i < 6; i++)
                clouds[i] = content.Load<Texture2D>("Content//Parallax//Cloud" + (i + 1));

            hill1 = content.Load<Texture2D>("Content//Parallax//Hill1");
            hill2 = content.Load<Texture2D>("Content//Parallax//Hill2");
            sun = content.Load<Texture2D>("Content//Parallax//Sun");
            moon = content.Load<Texture2D>("Content//Parallax//Moon");

            // Random.Next(min, max) excludes max, so each X stays strictly inside its slice. The
            // time-based seed gives a different layout on each run.
            Random r = new Random();

            // For example, i = 2 gives an X in [9000, 13500) and a Y in [-7500, -4000).
            for (int i = 0; i < 7; i++)
                layer3[i] = new Vector2(r.Next(i * 4500, (i + 1) * 4500), r.Next(-7500, -4000));
            for (int i = 0; i < 14; i++)
                layer4[i] = new Vector2(r.Next(i * 2250, (i + 1) * 2250), r.Next(-12000, -7500));
            for (int i = 0; i < 14; i++)
                layer5[i] = new Vector2(r.Next(i * 2250, (i + 1) * 2250), r.Next(-17500, -12000));
            for (int i = 0; i < 21; i++)
                layer6[i] = new Vector2(r.Next(i * 1500, (i + 1) * 1500), r.Next(-24000, -17500));
            for (int i = 0; i < 28; i++)
                layer7[i] = new Vector2(r.Next(i * 1250, (i + 1) * 1250), r.Next(-32000, -24000));

            for (int i = 0; i < 7; i++)
                cloud1[i] = new Vector2(r.Next(i * 4500, (i + 1) * 4500), r.Next(-32000, -4000));
            for (int i = 0; i < 7; i++)
                cloud2[i] = new Vector2(r.Next(i * 4500, (i + 1) * 4500), r.Next(-32000, -4000));
            for (int i = 0; i < 7; i++)
                cloud3[i] = new Vector2(r.Next(i * 4500, (i + 1) * 4500), r.Next(-32000, -4000));
            for (int i = 0; i < 7; i++)
                cloud4[i] = new Vector2(r.Next(i * 4500, (i + 1) * 4500), r.Next(-32000, -4000));
            for (int i = 0; i < 7; i++)
                cloud5[i] = new Vector2(r.Next(i * 4500, (i + 1) * 4500), r.Next(-32000, -4000));
            for (int i = 0; i < 7; i++)
                cloud6[i] = new Vector2(r.Next(i * 4500, (i + 1) * 4500), r.Next(-32000, -4000));
        }

        public void Draw(SpriteBatch spriteBatch, Vector2 camera)
        {
            // Alpha of 48 out of 255 keeps both hill layers faint behind the rest of the scene.
            byte hillAlpha = 48;

            // Stars rock back and forth between -1 and 1 radian instead of spinning fully. Because
            // rot grows by 0.01 per call, one swing cycle takes about 2π/0.08 ≈ 79 Draw calls.
            float starRotation = (float)Math.Sin(rot * 8.0);

            // Three copies of hill2, scaled 2× wide and 10× tall, tile the width. The tile width
            // is hill2.Width*2, and the % wraps the offset into one tile. With a width of 400 and
            // camera.X of 1000: 900 % 800 = 100, so the copies land at -700, 100 and 900. In C#, %
            // keeps the sign of camera.X, so for negative values the offset falls in (-800, 0].
            // Placing the top at -Height*10 puts the stretched bottom edge at Y 0.
            spriteBatch.Draw(hill2,
                    new Vector2((camera.X * 0.9f) % (hill2.Width * 2), -hill2.Height * 10),
                    null,
                    new Color(Color.White, hillAlpha), 0.0f,
                    Vector2.Zero, new Vector2(2.0f, 10.0f),
                    SpriteEffects.None,
                    0.0f);

            spriteBatch.Draw(hill2,
                    new Vector2(-hill2.Width * 2 + (camera.X * 0.9f) % (hill2.Width * 2), -hill2.Height * 10),
                    null,
                    new Color(Color.White, hillAlpha), 0.0f,
                    Vector2.Zero, new Vector2(2.0f, 10.0f),
                    SpriteEffects.None,
                    0.0f);

            spriteBatch.Draw(hill2,
                    new Vector2(hill2.Width * 2 + (camera.X * 0.9f) % (hill2.Width * 2), -hill2.Height * 10),
                    null,
                    new Color(Color.White, hillAlpha), 0.0f,
                    Vector2.Zero, new Vector2(2.0f, 10.0f),
                    SpriteEffects.None,
                    0.0f);

            // The nearer hill row uses factor 0.95, is unscaled, and tiles every hill1.Width, with
            // its bottom edge at Y 0. It is drawn after hill2, so it overlaps the farther hills.
            spriteBatch.Draw(hill1,
                    new Vector2((camera.X * 0.95f) % hill1.Width, -(hill1.Height)),
                    null,
                    new Color(Color.White, hillAlpha), 0.0f,
                    Vector2.Zero, 1.0f,
                    SpriteEffects.None,
                    0.0f);

            spriteBatch.Draw(hill1,
                    new Vector2(-hill1.Width + (camera.X * 0.95f) % hill1.Width, -(hill1.Height)),
                    null,
                    new Color(Color.White, hillAlpha), 0.0f,
                    Vector2.Zero, 1.0f,
                    SpriteEffects.None,
                    0.0f);

            spriteBatch.Draw(hill1,
                    new Vector2(hill1.Width + (camera.X * 0.95f) % hill1.Width, -(hill1.Height)),
                    null,
                    new Color(Color.White, hillAlpha), 0.0f,
                    Vector2.Zero, 1.0f,
                    SpriteEffects.None,
                    0.0f);

            // The sun and moon are not wrapped. They follow 0.95 of camera.X from a fixed start,
            // at heights -10000 and -28000. A centred origin makes rot spin each body in place,
            // and the sun is drawn 2.5× larger.
            spriteBatch.Draw(sun,
                    new Vector2(camera.X * 0.95f + 6 * sun.Width, -10000),
                    null,
                    Color.White, rot,
                    new Vector2(sun.Width / 2, sun.Height / 2),
                    2.5f,
                    SpriteEffects.None,
                    0.0f);

            spriteBatch.Draw(moon,
                    new Vector2(camera.X * 0.95f + 450, -28000),
                    null,
                    Color.White, rot,
                    new Vector2(moon.Width / 2, moon.Height / 2),
                    1.0f,
                    SpriteEffects.None,
                    0.0f);

            // Band layerN uses texture stars[N-1]. Every band shares the same 0.9 camera factor,
            // so the bands differ only in texture, height and count, not in scroll speed. Stars
            // are drawn at half alpha (128) and rotate about their centre.
            for (int i = 0; i < 7; i++)
                spriteBatch.Draw(stars[2],
                    layer3[i] + new Vector2(camera.X * 0.9f, 0.0f),
                    null,
                    new Color(Color.White, (byte)128), starRotation,
                    new Vector2(stars[2].Width / 2, stars[2].Height / 2),
                    1.0f,
                    SpriteEffects.None,
                    0.0f);

            for (int i = 0; i < 14; i++)
                spriteBatch.Draw(stars[3],
                    layer4[i] + new Vector2(camera.X * 0.9f, 0.0f),
                    null,
                    new Color(Color.White, (byte)128), starRotation,
                    new Vector2(stars[3].Width / 2, stars[3].Height / 2),
                    1.0f,
                    SpriteEffects.None,
                    0.0f);

            for (int i = 0; i < 14; i++)
                spriteBatch.Draw(stars[4],
                    layer5[i] + new Vector2(camera.X * 0.9f, 0.0f),
                    null,
                    new Color(Color.White, (byte)128), starRotation,
                    new Vector2(stars[4].Width / 2, stars[4].Height / 2),
                    1.0f,
                    SpriteEffects.None,
                    0.0f);

            for (int i = 0; i < 21; i++)
                spriteBatch.Draw(stars[5],
                    layer6[i] + new Vector2(camera.X * 0.9f, 0.0f),
                    null,
                    new Color(Color.White, (byte)128), starRotation,
                    new Vector2(stars[5].Width / 2, stars[5].Height / 2),
                    1.0f,
                    SpriteEffects.None,
                    0.0f);

            for (int i = 0; i < 28; i++)
                spriteBatch.Draw(stars[6],
                    layer7[i] + new Vector2(camera.X * 0.9f, 0.0f),
                    null,
                    new Color(Color.White, (byte)128), starRotation,
                    new Vector2(stars[6].Width / 2, stars[6].Height / 2),
                    1.0f,
                    SpriteEffects.None,
                    0.0f);

            // Clouds come after the stars, so they overlap them. Each cloud array uses its own
            // texture at half alpha with no rotation.
            for (int i = 0; i < 7; i++)
                spriteBatch.Draw(clouds[0],
                    cloud1[i] + new Vector2(camera.X * 0.9f, 0.0f),
                    null,
                    new Color(Color.White, (byte)128), 0.0f,
                    new Vector2(clouds[0].Width / 2, clouds[0].Height / 2),
                    1.0f,
                    SpriteEffects.None,
                    0.0f);

            for (int i = 0; i < 7; i++)
                spriteBatch.Draw(clouds[1],
                    cloud2[i] + new Vector2(camera.X * 0.9f, 0.0f),
                    null,
                    new Color(Color.White, (byte)128), 0.0f,
                    new Vector2(clouds[1].Width / 2, clouds[1].Height / 2),
                    1.0f,
                    SpriteEffects.None,
                    0.0f);

            for (int i = 0; i < 7; i++)
                spriteBatch.Draw(clouds[2],
                    cloud3[i] + new Vector2(camera.X * 0.9f, 0.0f),
                    null,
                    new Color(Color.White, (byte)128), 0.0f,
                    new Vector2(clouds[2].Width / 2, clouds[2].Height / 2),
                    1.0f,
                    SpriteEffects.None,
                    0.0f);

            for (int i = 0; i < 7; i++)
                spriteBatch.Draw(clouds[3],
                    cloud4[i] + new Vector2(camera.X * 0.9f, 0.0f),
                    null,
                    new Color(Color.White, (byte)128), 0.0f,
                    new Vector2(clouds[3].Width / 2, clouds[3].Height / 2),
                    1.0f,
                    SpriteEffects.None,
                    0.0f);

            for (int i = 0; i < 7; i++)
                spriteBatch.Draw(clouds[4],
                    cloud5[i] + new Vector2(camera.X * 0.9f, 0.0f),
                    null,
                    new Color(Color.White, (byte)128), 0.0f,
                    new Vector2(clouds[4].Width / 2, clouds[4].Height / 2),
                    1.0f,
                    SpriteEffects.None,
                    0.0f);

            for (int i = 0; i < 7; i++)
                spriteBatch.Draw(clouds[5],
                    cloud6[i] + new Vector2(camera.X * 0.9f, 0.0f),
                    null,
                    new Color(Color.White, (byte)128), 0.0f,
                    new Vector2(clouds[5].Width / 2, clouds[5].Height / 2),
                    1.0f,
                    SpriteEffects.None,
                    0.0f);

            // Advancing rot after all the draws means this frame used the old angle, and the next
            // frame picks up the new one.
            rot += 0.01f;
        }
    }
}
