/*
 * Holds the vertex-description state that command replay rebuilds: a type, base and stride entry
 * for each of 21 vertex attributes, and a 9-by-13 table of component count, type and fraction for
 * each vertex format. The constructor calls Initialize, which marks every field -1 as not yet set.
 * The setters then overwrite entries as commands arrive, and TVData turns both tables into display
 * lines, naming indices and values through the GX enums.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Text;
using EDLClassLib;

namespace JaltaVo
{
public class GfxStateGeomAndVerts : GfxStateBase
{
	/// <summary>
	/// Attribute slots 0..20 are indexed directly by the attribute number given to SetVtxDesc and
	/// SetArray, so a number outside that range throws IndexOutOfRangeException.
	/// </summary>
	private const int NumVtx = 21;
	private const int NumVtxFmt = 9;
	/// <summary>
	/// The format table covers only attributes 9 through 21, which is 13 columns.
	/// </summary>
	private const int NumVtxFmtAttrib = 13;

	private int [] Data = new int [6];

	public GfxStateGeomAndVerts() : base()
	{
		Initialize();
	}

	/// <summary>
	/// Backed by Data[0] and reset to -1 by Initialize.
	/// </summary>
	public int ZModeCompareEnable
    {
		get { return Data[0]; }
		set { Data[0] = value; }
    }

    /// <summary>
    /// One entry per attribute: Type is written by SetVtxDesc, while PBase and Stride are written
    /// by SetArray.
    /// </summary>
    public struct _Vtx
    {
        public int	Type;
        public int	PBase;
        public int	Stride;
    }

    public struct _VtxFmt
    {
        public int	Cnt;
        public int	Type;
        public int	Frac;
    }

	private _Vtx [] Vtx = new _Vtx [NumVtx];
	private _VtxFmt [,] VtxFmt = new _VtxFmt[NumVtxFmt,NumVtxFmtAttrib];

	/// <summary>
	/// Only Type is reset, to 0 rather than the -1 of Initialize; base and stride keep their last
	/// values.
	/// </summary>
	public void ClearVtxDesc()
	{
		for (int i = 0; i < NumVtx; i++) {
			Vtx[i].Type = 0;
		}
	}

	public void SetVtxDesc(int attr, int type)
	{
		Vtx[attr].Type = type;
	}

	public void SetArray(int attr, int pbase, int stride)
	{
		Vtx[attr].PBase = pbase;
		Vtx[attr].Stride = stride;
	}

	public void SetVtxAttrFmt(int Fmt, int Attrib, int Cnt, int Type, int Frac)
	{
		// Shifts attribute numbers 9..21 onto columns 0..12, so Attrib 9 lands in column 0 and 21
		// in column 12. A value below 9 gives a negative index and throws.
		Attrib -= 9;
		VtxFmt[Fmt,Attrib].Cnt = Cnt;
		VtxFmt[Fmt,Attrib].Type = Type;
		VtxFmt[Fmt,Attrib].Frac = Frac;
	}

	public override string TVName
	{
		get { return GenName("GeomAndVerts"); }
	}

	public override List<string> TVData
	{
		get 
		{   
			List<string> text = new List<string> ();
			StringBuilder sb = new StringBuilder (4096);

			for (int i = 0; i < NumVtx; i++)
			{
				// One builder is emptied and reused for every line; the list ends with 21 + 9 × (1
				// + 13) = 147 lines.
				sb.Remove(0, sb.Length);
				sb.Append("VTX ");
				sb.Append(Enum.GetName(typeof(GXAttr), i));
				sb.Append(" ");
				sb.Append(" Type = ");
				// When the enum has no member for the value, GetName returns null and Append adds
				// nothing, so the name is left blank.
				sb.Append(Enum.GetName(typeof(GXAttrType), Vtx[i].Type));
				sb.AppendFormat(" Base = 0x{0:x}", Vtx[i].PBase);
				sb.Append(" Stride = ");
				sb.Append(Vtx[i].Stride.ToString());
				text.Add (sb.ToString());			
			}
			for (int i = 0; i < NumVtxFmt; i++)
			{
				sb.Remove(0, sb.Length);
				sb.Append("VTXFMT ");
				sb.Append(Enum.GetName(typeof(GXVtxFmt), i));
				sb.Append(" ");
				text.Add (sb.ToString());			
				for (int j = 0; j < NumVtxFmtAttrib; j++)
				{
					sb.Remove(0, sb.Length);
					sb.Append("Attr ");
					// Adding 9 undoes the shift made in SetVtxAttrFmt, so each row is labelled
					// with its real attribute number.
					sb.Append(Enum.GetName(typeof(GXAttr), j + 9));
					sb.Append(" ");
					sb.Append(" Cnt = ");
					sb.Append(Enum.GetName(typeof(GXCompCnt), VtxFmt[i,j].Cnt));
					sb.Append(" Type = ");
					sb.Append(Enum.GetName(typeof(GXCompType), VtxFmt[i,j].Type));
					sb.Append(" Frac = ");
					sb.Append(VtxFmt[i,j].Frac.ToString());
					text.Add (sb.ToString());			
				}
			}
			return text;
		}
	}

	public override bool TVShow { get { return true; } }

    public void Initialize()
    {
		ZModeCompareEnable = -1;
		for (int i = 0; i < NumVtx; i++)
		{
			Vtx[i].Type = -1;
			Vtx[i].PBase = -1;
			Vtx[i].Stride = -1;
		}
		for (int i = 0; i < NumVtxFmt; i++)
		{
			for (int j = 0; j < NumVtxFmtAttrib; j++)
			{
				VtxFmt[i,j].Cnt = -1;
				VtxFmt[i,j].Type = -1;
				VtxFmt[i,j].Frac = -1;
			}
		}
    }
}

} // namespace JaltaVo
