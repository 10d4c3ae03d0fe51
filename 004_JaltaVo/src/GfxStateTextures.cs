using System;
using System.Collections.Generic;
using System.Text;

namespace JaltaVo
{
    // Handles the texture map bindings
    public class GfxStateTextures : GfxStateBase
    {
        /// <summary>
        /// The texture index bound to each of the eight texture maps, -1 when none is.
        /// </summary>
        private int[] textureMaps = new int[8];

        /// <summary>
        /// The first command the state replay did not know, shown with the textures.
        /// </summary>
        public StringBuilder DebugMissingCommand = new StringBuilder();

        // Constructor for class to create default data
        public GfxStateTextures()
        {
            Initialize();
        }

        /// <summary>
        /// The texture index bound to a texture map (GXTexMapID).
        /// </summary>
        public int this[int map]
        {
            get { return textureMaps[map]; }
            set { textureMaps[map] = value; }
        }

        public override string TVName
        {
            get { return GenName("Textures"); }
        }

        public override List<string> TVData
        {
            get
            {
                List<string> stl = new List<string>();
                for (int map = 0; map < textureMaps.Length; map++)
                {
                    stl.Add(Enum.GetName(typeof(GXTexMapID), map) + " = " + textureMaps[map].ToString());
                }
                if (DebugMissingCommand.Length > 0)
                {
                    stl.Add("Unknown command = " + DebugMissingCommand.ToString());
                }
                return stl;
            }
        }

        public override bool TVShow
        {
            get { return true; }
        }

        // Init a class back to default
        public void Initialize()
        {
            for (int map = 0; map < textureMaps.Length; map++)
            {
                textureMaps[map] = -1;
            }
            DebugMissingCommand.Length = 0;
        }
    }
}
