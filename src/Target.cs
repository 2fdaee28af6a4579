/*
 * Describes one target or trap on the tube wall: its angle, its depth Z along the level, and the
 * X, Y point that angle gives on the 0.3 ring. The constructor precomputes an angle window and a
 * depth window. IsOnLine tests the first and Collides the second; Collides also marks the target
 * collected and changes Common.Score, and for normal targets Common.TargetsLeft.
 */
using System;

namespace YAUTT
{
    public class Target
    {
        private float _fRotation;
        private float _fX;
        private float _fY;
        private int _iZ;
        private bool _bCollected;
        private bool _bIsTrap;
        public bool IsTrap
        {
            get
            {
                return this._bIsTrap;
            }
            set
            {
                this._bIsTrap = value;
            }
        }
        public bool Collected
        {
            get
            {
                return this._bCollected;
            }
            set
            {
                this._bCollected = value;
            }
        }
        public float Rotation
        {
            get
            {
                return this._fRotation;
            }
            set
            {
                this._fRotation = value;
            }
        }
        public float X
        {
            get
            {
                return this._fX;
            }
            set
            {
                this._fX = value;
            }
        }
        public float Y
        {
            get
            {
                return this._fY;
            }
            set
            {
                this._fY = value;
            }
        }
        public int Z
        {
            get
            {
                return this._iZ;
            }
            set
            {
                this._iZ = value;
            }
        }

        /// <summary>
        /// These bounds are fixed at construction; changing Rotation or Z afterwards does not move
        /// them.
        /// </summary>
        private float _fPrecalcAngleMax;
        private float _fPrecalcAngleMin;
        private float _fPrecalcZMin;
        private float _fPrecalcZMax;

        public Target(double dRotation, int iZ)
        {
            _fRotation = Convert.ToSingle(dRotation);
            _iZ = iZ;
            _fX = 0.3f * Convert.ToSingle(Math.Cos(dRotation));
            _fY = 0.3f * Convert.ToSingle(Math.Sin(dRotation));

            // The angle window is Rotation ± CollisionAngle, with no wrap at 0 or 2π.
            _fPrecalcAngleMin = Convert.ToSingle(dRotation - Common.CollisionAngle);
            _fPrecalcAngleMax = Convert.ToSingle(dRotation + Common.CollisionAngle);

            // A player at Depth hits when -Depth lies between Z - 4 and Z - 3.77. For Z = 10 that
            // is Depth between -6.23 and -6, when the target's drawn z, Depth + 10, is between
            // 3.77 and 4.
            _fPrecalcZMax = iZ - 3.77f;
            _fPrecalcZMin = iZ - 4f;
        }
        public bool IsOnLine(float PlayerAngle)
        {
            // Both bounds are exclusive.
            if (PlayerAngle > _fPrecalcAngleMin && PlayerAngle < _fPrecalcAngleMax)
                return true;

            return false;
        }
        public bool Collides(float Z)
        {
            // Every true call scores again, so callers must skip collected targets, as
            // DrawTargetsAndTraps does.
            if (-Z > _fPrecalcZMin && -Z < _fPrecalcZMax)
            {
                _bCollected = true;
                if (_bIsTrap)
                {
                    Common.Score -= 5;
                }
                else
                {
                    Common.Score++;
                    Common.TargetsLeft--;
                }
                return true;
            }
            return false;
        }

    }
}
