// A stand-in for Unity's value types: Vector2, Vector3, Quaternion, Color and Bounds, with the
// operators and constants that the game uses.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Vector2
    {
        public float x, y;
        public Vector2(float pX, float pY) { x = pX; y = pY; }
        public static Vector2 up => new Vector2(0f, 1f);
        public static Vector2 right => new Vector2(1f, 0f);
        public static Vector2 operator *(Vector2 pV, float pF) => new Vector2(pV.x * pF, pV.y * pF);
        public static implicit operator Vector2(Vector3 pV) => new Vector2(pV.x, pV.y);
    }

    [Serializable]
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float pX, float pY, float pZ) { x = pX; y = pY; z = pZ; }
        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 one => new Vector3(1f, 1f, 1f);
        public static Vector3 forward => new Vector3(0f, 0f, 1f);
        public static Vector3 up => new Vector3(0f, 1f, 0f);
        public static Vector3 right => new Vector3(1f, 0f, 0f);
        public static Vector3 operator +(Vector3 pA, Vector3 pB) => new Vector3(pA.x + pB.x, pA.y + pB.y, pA.z + pB.z);
        public static Vector3 operator -(Vector3 pA, Vector3 pB) => new Vector3(pA.x - pB.x, pA.y - pB.y, pA.z - pB.z);
        public static Vector3 operator *(Vector3 pV, float pF) => new Vector3(pV.x * pF, pV.y * pF, pV.z * pF);
        public static float Dot(Vector3 pA, Vector3 pB) => pA.x * pB.x + pA.y * pB.y + pA.z * pB.z;
        /// <summary>
        /// Trailing zeros are dropped, so zero prints as (0, 0, 0), unlike Unity, which prints a
        /// fixed number of decimals.
        /// </summary>
        public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
    }

    [Serializable]
    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float pX, float pY, float pZ, float pW) { x = pX; y = pY; z = pZ; w = pW; }
        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        public static Quaternion AngleAxis(float pAngle, Vector3 pAxis)
        {
            float lLength = MathF.Sqrt(Vector3.Dot(pAxis, pAxis));
            if (lLength == 0f)
            {
                return identity;
            }
            float lHalf = pAngle * MathF.PI / 360f;
            Vector3 lAxis = pAxis * (MathF.Sin(lHalf) / lLength);
            return new Quaternion(lAxis.x, lAxis.y, lAxis.z, MathF.Cos(lHalf));
        }

        // Unity's order: z, then x, then y.
        public static Quaternion Euler(float pX, float pY, float pZ) => AngleAxis(pY, Vector3.up) * AngleAxis(pX, Vector3.right) * AngleAxis(pZ, Vector3.forward);
        public static Quaternion Euler(Vector3 pEulers) => Euler(pEulers.x, pEulers.y, pEulers.z);

        public static Quaternion operator *(Quaternion pA, Quaternion pB) => new Quaternion(
            pA.w * pB.x + pA.x * pB.w + pA.y * pB.z - pA.z * pB.y,
            pA.w * pB.y - pA.x * pB.z + pA.y * pB.w + pA.z * pB.x,
            pA.w * pB.z + pA.x * pB.y - pA.y * pB.x + pA.z * pB.w,
            pA.w * pB.w - pA.x * pB.x - pA.y * pB.y - pA.z * pB.z);

        public static Vector3 operator *(Quaternion pQ, Vector3 pV)
        {
            Quaternion lResult = pQ * new Quaternion(pV.x, pV.y, pV.z, 0f) * new Quaternion(-pQ.x, -pQ.y, -pQ.z, pQ.w);
            return new Vector3(lResult.x, lResult.y, lResult.z);
        }
    }

    [Serializable]
    public struct Color
    {
        public float r, g, b, a;
        public Color(float pR, float pG, float pB, float pA = 1f) { r = pR; g = pG; b = pB; a = pA; }
        public static Color white => new Color(1f, 1f, 1f);
        public static Color operator +(Color pA, Color pB) => new Color(pA.r + pB.r, pA.g + pB.g, pA.b + pB.b, pA.a + pB.a);
        public static Color operator -(Color pA, Color pB) => new Color(pA.r - pB.r, pA.g - pB.g, pA.b - pB.b, pA.a - pB.a);
        public static Color operator *(Color pC, float pF) => new Color(pC.r * pF, pC.g * pF, pC.b * pF, pC.a * pF);
    }

    [Serializable]
    public struct Bounds
    {
        public Vector3 size;
    }
}
