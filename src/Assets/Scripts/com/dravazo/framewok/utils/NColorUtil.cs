using System.Globalization;
using UnityEngine;

namespace Assets.Scripts.com.dravazo.framewok.utils
{
    public static class NColorUtil
    {

        /// <summary>
        /// Convert an unsigned decimal from 0 to 255 into a hex representation
        /// </summary>
        public static string IntToHexadecimal(int color)
        {
            return color.ToString("X");
        }

        /// <summary>
        /// hexadecimal string parsed into its int counterpart
        /// </summary>
        public static int IntToHexadecimal(string hex)
        {
            return int.Parse(hex, NumberStyles.HexNumber);
        }

        /// <summary>
        /// Returns an uint encoding an ARGB color
        /// </summary>
        public static int UintToARGB(int color)
        {
            return ArgbToUint((color >> 24) & 0xFF, (color >> 16) & 0xFF, (color >> 8) & 0xFF, color & 0xFF);
        }
        /// <summary>
        /// Create an uint encoding an ARGB color
        /// </summary>
        public static int ArgbToUint(int a, int r, int g, int b)
        {
            return (a << 24) | (r << 16) | (g << 8) | b;
        }
        /// <summary>
        /// Add a color with given color byte quantities
        /// </summary>
        public static void ColorAdd(ref byte R, ref byte G, ref byte B, ref byte A, params Color[] colors)
        {
            for (int i = 0; i < colors.Length; i++)
            {
                colors[i].r += R;
                colors[i].g += G;
                colors[i].b += B;
                colors[i].a += A;
            }
        }

        /// <summary>
        /// Subtracts a color a color with given color byte quantities
        /// </summary>
        public static void ColorSubtract(ref byte R, ref byte G, ref byte B, ref byte A, params Color[] colors)
        {
            for (int i = 0; i < colors.Length; i++)
            {
                colors[i].r -= R;
                colors[i].g -= G;
                colors[i].b -= B;
                colors[i].a -= A;
            }
        }

        /// <summary>
        /// Multiplies a color a color with given color byte quantities
        /// </summary>
        public static void ColorMultiply(ref byte R, ref byte G, ref byte B, ref byte A, params Color[] colors)
        {
            for (int i = 0; i < colors.Length; i++)
            {
                colors[i].r *= R;
                colors[i].g *= G;
                colors[i].b *= B;
                colors[i].a *= A;
            }
        }

        /// <summary>
        /// Make an average of a series of colors, or just one (then it's the same)
        /// </summary>
        public static Color ColorAverage(params Color[] colors)
        {
            float R = 0f;
            float G = 0f;
            float B = 0f;
            float A = 0f;

            int colorCount = colors.Length;

            for (int i = 0; i < colorCount; i++)
            {
                R += colors[i].r;
                G += colors[i].g;
                B += colors[i].b;
                A += colors[i].a;
            }

            if (colorCount == 0)
                colorCount = 1;

            return new Color(R / colorCount, G / colorCount, B / colorCount, A / colorCount);
        }

    }

}
