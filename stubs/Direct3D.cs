// Stand-in for Managed DirectX 9 (Microsoft.DirectX.Direct3D): a renderer and a device that can't
// run here. It holds only the members YAUTT calls. The device keeps a back buffer that Clear fills
// and Font writes into, and Present copies it onto the window; meshes are not drawn.
using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Microsoft.DirectX.Direct3D
{
    public enum SwapEffect { Discard }
    public enum Format { R5G6B5 }
    public enum DepthFormat { D16 }
    public enum DeviceType { Hardware }
    public enum CreateFlags { SoftwareVertexProcessing }
    public enum Cull { Clockwise }
    public enum FillMode { WireFrame }
    public enum PrimitiveType { LineList }
    public enum VertexFormats { Position }

    [Flags]
    public enum ClearFlags { Target = 1, ZBuffer = 2 }

    [Flags]
    public enum DrawTextFormat { Center = 1, Right = 2 }

    public class PresentParameters
    {
        public bool Windowed;
        public SwapEffect SwapEffect;
        public int BackBufferWidth;
        public int BackBufferHeight;
        public Format BackBufferFormat;
        public DepthFormat AutoDepthStencilFormat;
        public bool EnableAutoDepthStencil;
    }

    public struct Material
    {
        public Color Diffuse;
        public Color Ambient;
    }

    public class RenderStateManager
    {
        public bool Lighting;
        public Cull CullMode;
        public FillMode FillMode;
        public bool ZBufferEnable;
        public Color Ambient;
    }

    public class Transforms
    {
        public Matrix World;
        public Matrix View;
        public Matrix Projection;
    }

    /// <summary>
    /// Keeps the back buffer of the presentation size and shows it on the window it was made for.
    /// </summary>
    public class Device : IDisposable
    {
        public RenderStateManager RenderState = new RenderStateManager();
        public Transforms Transform = new Transforms();
        public Material Material;
        public VertexFormats VertexFormat;
        internal Bitmap BackBuffer;
        private Control _oWindow;
        private Stopwatch _oRefresh = Stopwatch.StartNew();

        /// <summary>
        /// This stub ignores the adapter, the device type, the flags and every presentation setting
        /// except the back buffer size, and it never fails. Managed DirectX instead creates a real
        /// device and throws when it cannot.
        /// </summary>
        public Device(int iAdapter, DeviceType eDeviceType, Control oWindow, CreateFlags eFlags, PresentParameters oParams)
        {
            _oWindow = oWindow;
            BackBuffer = new Bitmap(oParams.BackBufferWidth, oParams.BackBufferHeight);
        }

        public void BeginScene()
        {
        }

        /// <summary>
        /// This stub ignores the flags, depth and stencil values and fills the whole back buffer
        /// with the colour. Managed DirectX clears only the surfaces that the flags name.
        /// </summary>
        public void Clear(ClearFlags eFlags, Color oColor, float fZ, int iStencil)
        {
            using (Graphics oGraphics = Graphics.FromImage(BackBuffer))
            {
                oGraphics.Clear(oColor);
            }
        }

        /// <summary>
        /// Like the meshes, the primitives are not drawn.
        /// </summary>
        public void DrawUserPrimitives(PrimitiveType eType, int iCount, object oVertices)
        {
        }

        public void EndScene()
        {
        }

        /// <summary>
        /// Like the default presentation interval, waits for the next refresh of a 60 Hz display.
        /// </summary>
        public void Present()
        {
            int iWait = 16 - (int)_oRefresh.ElapsedMilliseconds;
            if (iWait > 0)
                Thread.Sleep(iWait);
            _oRefresh.Restart();
            using (Graphics oGraphics = _oWindow.CreateGraphics())
            {
                oGraphics.DrawImageUnscaled(BackBuffer, 0, 0);
            }
        }

        public void Dispose()
        {
            BackBuffer.Dispose();
        }
    }

    /// <summary>
    /// Meshes are not drawn.
    /// </summary>
    public class Mesh
    {
        public static Mesh Cylinder(Device oDevice, float fRadius1, float fRadius2, float fLength, int iSlices, int iStacks)
        {
            return new Mesh();
        }

        public static Mesh Torus(Device oDevice, float fInnerRadius, float fOuterRadius, int iSides, int iRings)
        {
            return new Mesh();
        }

        public static Mesh Box(Device oDevice, float fWidth, float fHeight, float fDepth)
        {
            return new Mesh();
        }

        public static Mesh Sphere(Device oDevice, float fRadius, int iSlices, int iStacks)
        {
            return new Mesh();
        }

        public void DrawSubset(int iAttributeId)
        {
        }
    }

    public class Sprite
    {
    }

    /// <summary>
    /// Writes text into the device's back buffer with GDI+.
    /// </summary>
    public class Font : IDisposable
    {
        private Device _oDevice;
        private System.Drawing.Font _oFont;

        public Font(Device oDevice, System.Drawing.Font oFont)
        {
            _oDevice = oDevice;
            _oFont = oFont;
        }

        public void DrawText(Sprite oSprite, string sText, Point oPosition, Color oColor)
        {
            DrawText(oSprite, sText, new Rectangle(oPosition, _oDevice.BackBuffer.Size), 0, oColor);
        }

        public void DrawText(Sprite oSprite, string sText, Rectangle oRectangle, DrawTextFormat eFormat, Color oColor)
        {
            using (Graphics oGraphics = Graphics.FromImage(_oDevice.BackBuffer))
            using (SolidBrush oBrush = new SolidBrush(oColor))
            using (StringFormat oFormat = new StringFormat())
            {
                if (eFormat == DrawTextFormat.Center)
                    oFormat.Alignment = StringAlignment.Center;
                else if (eFormat == DrawTextFormat.Right)
                    oFormat.Alignment = StringAlignment.Far;
                oGraphics.DrawString(sText, _oFont, oBrush, oRectangle, oFormat);
            }
        }

        /// <summary>
        /// Releases nothing here, whereas the Managed DirectX font frees its device resources on
        /// Dispose.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class CustomVertex
    {
        public struct PositionOnly
        {
            public const VertexFormats Format = VertexFormats.Position;
            public float X;
            public float Y;
            public float Z;

            public Vector3 Position
            {
                get
                {
                    return new Vector3(X, Y, Z);
                }
                set
                {
                    X = value.X;
                    Y = value.Y;
                    Z = value.Z;
                }
            }
        }
    }
}
