/*
 * Holds the pixel-processing state as public fields that command replay writes to directly: depth
 * test, fog, blending, update masks, pixel format and dither. The constructor calls Initialize,
 * which sets every field to -1 to mean not set, and TVData turns the fields into 21 display lines.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using EDLClassLib;

namespace JaltaVo
{
public class GfxStatePixelProcess : GfxStateBase
{
	/// <summary>
	/// These plain fields raise no change notice themselves. A view sees new values only when
	/// TVName and TVData notifications are raised after a replay.
	/// </summary>
	public int ZModeCompareEnable;
	public int ZModeFunc;
	public int ZModeUpdateEnable;
	public int ZCompLocBeforeTex;

	public int FogType;
	/// <summary>
	/// Stored from a hexadecimal argument but shown in decimal by TVData.
	/// </summary>
	public int FogColour;
	public int FogRangeAdjEnable;
	public int FogRangeAdjCentre;
	/// <summary>
	/// The fog distances are printed as plain numbers, so they read -1 until a SetFog command
	/// arrives.
	/// </summary>
	public float FogStartZ;
	public float FogEndZ;
	public float FogNearZ;
	public float FogFarZ;

	public int BlendModeType;
	public int BlendModeSrcFactor;
	public int BlendModeDstFactor;
	public int BlendModeOp;
	public int ColourUpdate;
	public int AlphaUpdate;

	public int PixFmt;
	public int ZFmt;
	public int Dither;

	public GfxStatePixelProcess() : base()
	{
		Initialize();
	}

	public override string TVName
	{
		get { return GenName("Pixel Processing"); }
	}

	public override List<string> TVData
	{
		get 
		{   
			// Lines follow a fixed display order rather than field order. Enum-coded fields show
			// the GX member name, or nothing when the enum has no member for the value, while fog
			// distances, colour and range adjustment print as numbers.
			return new List<string> (new string [] { 
				"Fog Type = " + Enum.GetName(typeof(GXFogType), FogType), 
				"Fog StartZ = " + FogStartZ.ToString(),
				"Fog EndZ = " + FogEndZ.ToString(),
				"Fog NearZ = " + FogNearZ.ToString(),
				"Fog FarZ = " + FogFarZ.ToString(),
				"Fog Colour = " + FogColour.ToString(),
				"FogRangeAdj Enable = " + FogRangeAdjEnable.ToString(),
				"FogRangeAdj Centre = " + FogRangeAdjCentre.ToString(),
				"BlendMode Type = " + Enum.GetName(typeof(GXBlendMode), BlendModeType), 
				"BlendMode SrcFactor = " + Enum.GetName(typeof(GXBlendFactor), BlendModeSrcFactor), 
				"BlendMode DstFactor = " + Enum.GetName(typeof(GXBlendFactor), BlendModeDstFactor), 
				"BlendMode Op = " + Enum.GetName(typeof(GXLogicOp), BlendModeOp), 
				"ColourUpdate = " + Enum.GetName(typeof(GXBool), ColourUpdate), 
				"AlphaUpdate = " + Enum.GetName(typeof(GXBool), AlphaUpdate), 
				"ZMode Compare Enable = " + Enum.GetName(typeof(GXBool), ZModeCompareEnable),  
				"ZMode Func = " + Enum.GetName(typeof(GXCompare), ZModeFunc), 
				"ZMode Update Enable = " + Enum.GetName(typeof(GXBool), ZModeUpdateEnable), 
				"ZCompLoc Before Tex = " + Enum.GetName(typeof(GXBool), ZCompLocBeforeTex), 
				"PixFmt = " + Enum.GetName(typeof(GXPixelFmt), PixFmt),
				"ZFmt = " + Enum.GetName(typeof(GXZFmt16), ZFmt),
				"Dither = " + Enum.GetName(typeof(GXBool), Dither) 
			} );
		}
	}

	public override bool TVShow { get { return true; } }

	public void Initialize()
    {
		// ResolveState calls this before each replay, so any field that no command sets stays at
		// -1.
		FogType = -1;
		FogStartZ = -1f;
		FogEndZ = -1f;
		FogNearZ = -1f;
		FogFarZ = -1f;
		FogColour = -1;
		FogRangeAdjEnable = -1;
		FogRangeAdjCentre = -1;
		BlendModeType = -1;
		BlendModeSrcFactor = -1;
		BlendModeDstFactor = -1;
		BlendModeOp = -1;
		ColourUpdate = -1;
		AlphaUpdate = -1;
 		PixFmt = -1;
		ZFmt = -1;
		Dither = -1;
 		ZModeCompareEnable = -1;
		ZModeFunc = -1;
		ZModeUpdateEnable = -1;
		ZCompLocBeforeTex = -1;
	}
}

} // namespace JaltaVo
