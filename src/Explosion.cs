/*
 * Builds wireframe cube bursts for hit targets and flattens them into one line list for drawing.
 * Initialize fills the shared Cube template once. Each Explosion copies that template, shifted to
 * its target's X, Y and Z. GetLines packs the 36 vertices of every explosion, in list order, so
 * they can go to a single DrawUserPrimitives call. The static Explosions list grows on bullet hits
 * and is emptied by LoadTargets.
 */
using System.Collections.Generic;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX;

namespace YAUTT
{
    public class Explosion
    {
        /// <summary>
        /// Holds every burst of the current level, and its order sets the order of the vertices
        /// GetLines returns.
        /// </summary>
        public static List<Explosion> Explosions = new List<Explosion>();
        /// <summary>
        /// Holds 36 vertices, read in pairs as 18 line segments around a 0.2-unit cube centred on
        /// the origin.
        /// </summary>
        private static CustomVertex.PositionOnly[] Cube;
        public CustomVertex.PositionOnly[] LineData;


        public static CustomVertex.PositionOnly[] GetLines()
        {
           // The result length is Count * 36 and only X, Y and Z are copied, so an empty list
           // gives an empty array. Explosion i fills indexes i*36 to i*36+35; for example, the
           // second one starts at 36.
           CustomVertex.PositionOnly[] oReturn = new  CustomVertex.PositionOnly[Explosions.Count * 36 ];
            for (int i = 0; i < Explosions.Count; i++)
            {
                for (int j = 0; j < 36; j++)
                {
                    oReturn[i * 36 + j].X = Explosions[i].LineData[j].X;
                    oReturn[i * 36 + j].Y = Explosions[i].LineData[j].Y;
                    oReturn[i * 36 + j].Z = Explosions[i].LineData[j].Z;
                }
            }
            return oReturn;
        }
        public static void AddExplosion(Target target)
        {
            Explosions.Add(new Explosion(target));
        }

        /// <summary>
        /// Must run before any Explosion is built, because the constructor reads Cube. verts holds
        /// the eight corners at ±0.1 on each axis.
        /// </summary>
        public static void Initialize()
        {
            CustomVertex.PositionOnly[] verts=new  CustomVertex.PositionOnly[8];

            verts[0].Position = new Vector3(0.1f, 0.1f, 0.1f);
            verts[1].Position = new Vector3(0.1f, 0.1f, -0.1f);
            verts[2].Position = new Vector3(0.1f, -0.1f, 0.1f);
            verts[3].Position = new Vector3(0.1f, -0.1f, -0.1f);
            verts[4].Position = new Vector3(-0.1f, 0.1f, 0.1f);
            verts[5].Position = new Vector3(-0.1f, 0.1f, -0.1f);
            verts[6].Position = new Vector3(-0.1f, -0.1f, 0.1f);
            verts[7].Position = new Vector3(-0.1f, -0.1f, -0.1f);

            Cube = new CustomVertex.PositionOnly[36];
            // The first 24 entries are the 12 edges: four around the y = 0.1 face, four around the
            // y = -0.1 face, then four joining them. The last 12 entries add one diagonal across
            // each of the six faces.
            Cube[0].Position = verts[0].Position;
            Cube[1].Position = verts[1].Position;
            Cube[2].Position = verts[1].Position;
            Cube[3].Position = verts[5].Position;
            Cube[4].Position = verts[5].Position;
            Cube[5].Position = verts[4].Position;
            Cube[6].Position = verts[4].Position;
            Cube[7].Position = verts[0].Position;
            Cube[8].Position = verts[2].Position;
            Cube[9].Position = verts[3].Position;
            Cube[10].Position = verts[3].Position;
            Cube[11].Position = verts[7].Position;
            Cube[12].Position = verts[7].Position;
            Cube[13].Position = verts[6].Position;
            Cube[14].Position = verts[6].Position;
            Cube[15].Position = verts[2].Position;
            Cube[16].Position = verts[0].Position;
            Cube[17].Position = verts[2].Position;
            Cube[18].Position = verts[1].Position;
            Cube[19].Position = verts[3].Position;
            Cube[20].Position = verts[5].Position;
            Cube[21].Position = verts[7].Position;
            Cube[22].Position = verts[4].Position;
            Cube[23].Position = verts[6].Position;
            Cube[24].Position = verts[0].Position;
            Cube[25].Position = verts[5].Position;
            Cube[26].Position = verts[3].Position;
            Cube[27].Position = verts[6].Position;
            Cube[28].Position = verts[1].Position;
            Cube[29].Position = verts[2].Position;
            Cube[30].Position = verts[1].Position;
            Cube[31].Position = verts[7].Position;
            Cube[32].Position = verts[4].Position;
            Cube[33].Position = verts[7].Position;
            Cube[34].Position = verts[0].Position;
            Cube[35].Position = verts[6].Position;
        }

        /// <summary>
        /// Shifts each template vertex by the target's position, so the burst sits at the target's
        /// level coordinates. OnPaint then draws it with the tunnel's Depth translation.
        /// </summary>
        public Explosion(Target target)
        {
            LineData = new CustomVertex.PositionOnly[36];
            for (int i = 0; i < Cube.Length; i++)
            {
                LineData[i].X = Cube[i].X + target.X;
                LineData[i].Y = Cube[i].Y + target.Y;
                LineData[i].Z = Cube[i].Z + target.Z;
            }
        }
    }
}
