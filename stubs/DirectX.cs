// Stand-in for Managed DirectX 9 (Microsoft.DirectX): only the vector and matrix members that
// YAUTT calls, with their real arithmetic (left-handed, row vectors).
using System;

namespace Microsoft.DirectX
{
    /// <summary>
    /// A point or direction in 3D space.
    /// </summary>
    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float fX, float fY, float fZ)
        {
            X = fX;
            Y = fY;
            Z = fZ;
        }
    }

    /// <summary>
    /// A 4x4 transform applied to row vectors.
    /// </summary>
    public struct Matrix
    {
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;

        public static Matrix Translation(float fX, float fY, float fZ)
        {
            Matrix oResult = new Matrix();
            oResult.M11 = oResult.M22 = oResult.M33 = oResult.M44 = 1;
            oResult.M41 = fX;
            oResult.M42 = fY;
            oResult.M43 = fZ;
            return oResult;
        }

        /// <summary>
        /// Roll about Z, then pitch about X, then yaw about Y.
        /// </summary>
        public static Matrix RotationYawPitchRoll(float fYaw, float fPitch, float fRoll)
        {
            float cy = (float)Math.Cos(fYaw), sy = (float)Math.Sin(fYaw);
            float cp = (float)Math.Cos(fPitch), sp = (float)Math.Sin(fPitch);
            float cr = (float)Math.Cos(fRoll), sr = (float)Math.Sin(fRoll);
            Matrix oResult = new Matrix();
            oResult.M11 = cr * cy + sr * sp * sy;
            oResult.M12 = sr * cp;
            oResult.M13 = sr * sp * cy - cr * sy;
            oResult.M21 = cr * sp * sy - sr * cy;
            oResult.M22 = cr * cp;
            oResult.M23 = sr * sy + cr * sp * cy;
            oResult.M31 = cp * sy;
            oResult.M32 = -sp;
            oResult.M33 = cp * cy;
            oResult.M44 = 1;
            return oResult;
        }

        public static Matrix LookAtLH(Vector3 oEye, Vector3 oAt, Vector3 oUp)
        {
            Vector3 oZ = Normalize(new Vector3(oAt.X - oEye.X, oAt.Y - oEye.Y, oAt.Z - oEye.Z));
            Vector3 oX = Normalize(Cross(oUp, oZ));
            Vector3 oY = Cross(oZ, oX);
            Matrix oResult = new Matrix();
            oResult.M11 = oX.X; oResult.M12 = oY.X; oResult.M13 = oZ.X;
            oResult.M21 = oX.Y; oResult.M22 = oY.Y; oResult.M23 = oZ.Y;
            oResult.M31 = oX.Z; oResult.M32 = oY.Z; oResult.M33 = oZ.Z;
            oResult.M41 = -Dot(oX, oEye);
            oResult.M42 = -Dot(oY, oEye);
            oResult.M43 = -Dot(oZ, oEye);
            oResult.M44 = 1;
            return oResult;
        }

        public static Matrix PerspectiveFovLH(float fFieldOfViewY, float fAspectRatio, float fZNear, float fZFar)
        {
            float fYScale = 1f / (float)Math.Tan(fFieldOfViewY / 2);
            Matrix oResult = new Matrix();
            oResult.M11 = fYScale / fAspectRatio;
            oResult.M22 = fYScale;
            oResult.M33 = fZFar / (fZFar - fZNear);
            oResult.M34 = 1;
            oResult.M43 = -fZNear * fZFar / (fZFar - fZNear);
            return oResult;
        }

        public static Matrix operator *(Matrix a, Matrix b)
        {
            Matrix oResult = new Matrix();
            oResult.M11 = a.M11 * b.M11 + a.M12 * b.M21 + a.M13 * b.M31 + a.M14 * b.M41;
            oResult.M12 = a.M11 * b.M12 + a.M12 * b.M22 + a.M13 * b.M32 + a.M14 * b.M42;
            oResult.M13 = a.M11 * b.M13 + a.M12 * b.M23 + a.M13 * b.M33 + a.M14 * b.M43;
            oResult.M14 = a.M11 * b.M14 + a.M12 * b.M24 + a.M13 * b.M34 + a.M14 * b.M44;
            oResult.M21 = a.M21 * b.M11 + a.M22 * b.M21 + a.M23 * b.M31 + a.M24 * b.M41;
            oResult.M22 = a.M21 * b.M12 + a.M22 * b.M22 + a.M23 * b.M32 + a.M24 * b.M42;
            oResult.M23 = a.M21 * b.M13 + a.M22 * b.M23 + a.M23 * b.M33 + a.M24 * b.M43;
            oResult.M24 = a.M21 * b.M14 + a.M22 * b.M24 + a.M23 * b.M34 + a.M24 * b.M44;
            oResult.M31 = a.M31 * b.M11 + a.M32 * b.M21 + a.M33 * b.M31 + a.M34 * b.M41;
            oResult.M32 = a.M31 * b.M12 + a.M32 * b.M22 + a.M33 * b.M32 + a.M34 * b.M42;
            oResult.M33 = a.M31 * b.M13 + a.M32 * b.M23 + a.M33 * b.M33 + a.M34 * b.M43;
            oResult.M34 = a.M31 * b.M14 + a.M32 * b.M24 + a.M33 * b.M34 + a.M34 * b.M44;
            oResult.M41 = a.M41 * b.M11 + a.M42 * b.M21 + a.M43 * b.M31 + a.M44 * b.M41;
            oResult.M42 = a.M41 * b.M12 + a.M42 * b.M22 + a.M43 * b.M32 + a.M44 * b.M42;
            oResult.M43 = a.M41 * b.M13 + a.M42 * b.M23 + a.M43 * b.M33 + a.M44 * b.M43;
            oResult.M44 = a.M41 * b.M14 + a.M42 * b.M24 + a.M43 * b.M34 + a.M44 * b.M44;
            return oResult;
        }

        private static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }

        private static float Dot(Vector3 a, Vector3 b)
        {
            return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        }

        private static Vector3 Normalize(Vector3 a)
        {
            float fLength = (float)Math.Sqrt(Dot(a, a));
            return new Vector3(a.X / fLength, a.Y / fLength, a.Z / fLength);
        }
    }
}
