/*
 * Keeps one object per graphics-state area in an observable collection and rebuilds their contents
 * by replaying recorded commands. Add stores each object's ToString() with its position in a
 * dictionary, and the typed accessors find an object again through its type name. Until Init runs,
 * those accessors return null and ResolveState cannot work. ResolveState resets every state object
 * and walks the selected frame's batches from the first up to and including the chosen one. It
 * parses each command's text arguments into the matching state setters, then raises change
 * notifications so bound views refresh. BGConverter maps an integer state to one of two background
 * brushes.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using EDLClassLib;

namespace JaltaVo
{
public class GfxStateManager : ObservableCollection<GfxStateBase>
{
	/// <summary>
	/// Maps a state object's ToString() text to its index in the collection. Only Add writes to it,
	/// and Reset empties it.
	/// </summary>
	private Dictionary<string, int> stateObjectMap = new Dictionary<string, int>();

	public GfxStateManager() : base()
	{
	}

	/// <summary>
	/// Each typed accessor works the same way: it finds the index stored under the type's full name
	/// and casts the item there. A lookup matches only when the object's ToString() equals that
	/// name, as the default object.ToString() does. Before Init, or after Reset, no key exists and
	/// null is returned.
	/// </summary>
	public GfxStateTextures TextureState
	{
		get 
		{
			int pos;
			if (stateObjectMap.TryGetValue(typeof(GfxStateTextures).ToString(), out pos)) 
			{
				return this[pos] as GfxStateTextures;
			}
			return null;
		}
	}

	public GfxStateTEV TEVState
	{
		get 
		{   
			int pos;
			if (stateObjectMap.TryGetValue(typeof(GfxStateTEV).ToString(), out pos)) 
			{
				return this[pos] as GfxStateTEV;
			}
			return null;
		}
	}

	public GfxStateClipAndCull ClipAndCullState
	{
		get 
		{   
			int pos;
			if (stateObjectMap.TryGetValue(typeof(GfxStateClipAndCull).ToString(), out pos)) 
			{
				return this[pos] as GfxStateClipAndCull;
			}
			return null;
		}
	}

	public GfxStateTransAndMatrix TransAndMatrixState
	{
		get 
		{  
			int pos;
			if (stateObjectMap.TryGetValue(typeof(GfxStateTransAndMatrix).ToString(), out pos)) 
			{
				return this[pos] as GfxStateTransAndMatrix;
			}
			return null;
		}
	}

	public GfxStatePixelProcess PixelProcessState
	{
		get 
		{  
			int pos;
			if (stateObjectMap.TryGetValue(typeof(GfxStatePixelProcess).ToString(), out pos)) 
			{
				return this[pos] as GfxStatePixelProcess;
			}
			return null;
		}
	}

	public GfxStateFrameBuffer FrameBufferState
	{
		get 
		{  
			int pos;
			if (stateObjectMap.TryGetValue(typeof(GfxStateFrameBuffer).ToString(), out pos)) 
			{
				return this[pos] as GfxStateFrameBuffer;
			}
			return null;
		}
	}

	public GfxStateIndirectTex IndirectTexState
	{
		get 
		{  
			int pos;
			if (stateObjectMap.TryGetValue(typeof(GfxStateIndirectTex).ToString(), out pos)) 
			{
				return this[pos] as GfxStateIndirectTex;
			}
			return null;
		}
	}

	public GfxStateGeomAndVerts GeomAndVertsState
	{
		get 
		{ 
			int pos;
			if (stateObjectMap.TryGetValue(typeof(GfxStateGeomAndVerts).ToString(), out pos)) 
			{
				return this[pos] as GfxStateGeomAndVerts;
			}
			return null;
		}
	}

	public GfxStateLighting LightingState
	{
		get 
		{  
			int pos;
			if (stateObjectMap.TryGetValue(typeof(GfxStateLighting).ToString(), out pos)) 
			{
				return this[pos] as GfxStateLighting;
			}
			return null;
		}
	}

	public GfxStateTexCoordGen TexCoordGenState
	{
		get 
		{  
			int pos;
			if (stateObjectMap.TryGetValue(typeof(GfxStateTexCoordGen).ToString(), out pos)) 
			{
				return this[pos] as GfxStateTexCoordGen;
			}
			return null;
		}
	}

	public Rect TVScissorRect
	{
		get
		{
			GfxStateClipAndCull c = ClipAndCullState; 
			// Falls back to a fixed rectangle when no clip-and-cull object is registered, so a
			// binding still gets a value before Init.
			return (c != null) ? c.TVScissorRect : new Rect (0, 0, 639, 527);
		}
	}
	public RectangleGeometry TVScissorRectGeo
	{
		get
		{
			GfxStateClipAndCull c = ClipAndCullState; 
			// Builds a new geometry on every read, so each change notification hands the binding a
			// fresh object.
			return (c != null) ? new RectangleGeometry(c.TVScissorRect) : new RectangleGeometry (new Rect (0, 0, 639, 527));
		}
	}

    /// <summary>
    /// Because this hides the base Add rather than overriding it, the map is updated only when Add
    /// is called through a GfxStateManager reference. A call through a base-typed reference adds
    /// the item without a key.
    /// </summary>
    public new void Add(GfxStateBase obj)
    {
		// Count before base.Add is the index the object is about to take, so the first object maps
		// to 0 and the tenth to 9. Dictionary.Add throws on a duplicate key before the collection
		// changes, so a second object of the same type is rejected.
		stateObjectMap.Add(obj.ToString(), Count);
		base.Add(obj);
	}
	
	public void Init()
	{
		// This order fixes each object's index and its position in any bound list; each type can
		// be added only once.
		Add(new GfxStateGeomAndVerts());
		Add(new GfxStateTransAndMatrix());
		Add(new GfxStateClipAndCull());
		Add(new GfxStateLighting());
		Add(new GfxStateTexCoordGen());
		Add(new GfxStateTextures());
		Add(new GfxStateTEV());
		Add(new GfxStateIndirectTex());
		Add(new GfxStatePixelProcess());
		Add(new GfxStateFrameBuffer());
	}

	public void Reset()
	{
		// Each RemoveAt raises its own item-removed notification, so by the time Clear runs the
		// collection is already empty.
		while (Count > 0) {
			RemoveAt(Count - 1);
		}
		Clear();
		// The map has to be emptied as well, or the next Init would fail on duplicate keys.
		stateObjectMap.Clear();
	}

	public void ResolveState(GfxBatch selBat)
	{
		// Every accessor here is used without a null check, so Init must have run first. Resetting
		// each object before the replay keeps values from an earlier selection out of this one.
		GeomAndVertsState.Initialize();
		TransAndMatrixState.Initialize();
		ClipAndCullState.Initialize();
		LightingState.Initialize();
		TexCoordGenState.Initialize();
		TextureState.Initialize();
		TEVState.Initialize();
		IndirectTexState.Initialize();
		PixelProcessState.Initialize();
		FrameBufferState.Initialize();

		// Iterate (only) over the command list(s)
		GfxFrame f = Window1.FrameCollection[selBat.FrameIndex];
		// Replaying from batch 0 yields the accumulated state at the end of the selected batch.
		// For example, BatchIndex 2 applies batches 0, 1 and 2 in order, and later commands
		// overwrite earlier values.
		for (int b = 0; b <= selBat.BatchIndex; b++) { // include the specified batch
			foreach (GfxCmdBase cmdbase in f.GfxBatches[b].GfxCmds)
			{
				// Only GfxCmdCommand entries are applied and other command kinds are skipped.
				// CmdArgs[0] holds the command name; the remaining entries hold its arguments as
				// text.
				GfxCmdCommand cmd = cmdbase as GfxCmdCommand;
				if (cmd != null)
				{
					switch (cmd.CmdArgs[0])
					{
						case "CallDisplayList":
						case "CopyTex":
						case "PixModeSync":
						case "CopyDisp":
						case "DrawDone":
						case "DrawInstances":
						case "InvalidateVtxCache":
						case "InvalidateTexAll":
						case "Clear":
						case "LoadTexObj":
							// These commands leave the tracked state untouched.
							break;

						// Command Processor
						case "ClearVtxDesc":
							GeomAndVertsState.ClearVtxDesc();
							break;

						case "SetVtxDesc":
							// int.Parse throws FormatException on non-numeric text. That aborts
							// the replay partway and skips the notifications at the end.
							GeomAndVertsState.SetVtxDesc(int.Parse(cmd.CmdArgs[1]),int.Parse(cmd.CmdArgs[2]));
							break;

						case "SetArray":
						    // The base address argument is parsed as hexadecimal; the attribute
						    // and stride arguments are decimal.
						    GeomAndVertsState.SetArray(int.Parse(cmd.CmdArgs[1]),Convert.ToInt32(cmd.CmdArgs[2],16),int.Parse(cmd.CmdArgs[3]));
							break;

						case "SetVtxAttrFmt":
							GeomAndVertsState.SetVtxAttrFmt(
								int.Parse(cmd.CmdArgs[1]),
								int.Parse(cmd.CmdArgs[2]),
								int.Parse(cmd.CmdArgs[3]),
								int.Parse(cmd.CmdArgs[4]),
								int.Parse(cmd.CmdArgs[5]));
							break;

						// Does Geometry
						case "SetScissor":
							ClipAndCullState.ScissorX = int.Parse(cmd.CmdArgs[1]);
							ClipAndCullState.ScissorY = int.Parse(cmd.CmdArgs[2]);
							ClipAndCullState.ScissorW = int.Parse(cmd.CmdArgs[3]);
							ClipAndCullState.ScissorH = int.Parse(cmd.CmdArgs[4]);
							break;

						case "SetCullMode":
							ClipAndCullState.CullModeMode = int.Parse(cmd.CmdArgs[1]);
							break;

						case "SetZMode":
							// Z mode is recorded in the pixel-processing state.
							PixelProcessState.ZModeCompareEnable = int.Parse(cmd.CmdArgs[1]);
							PixelProcessState.ZModeFunc = int.Parse(cmd.CmdArgs[2]);
							PixelProcessState.ZModeUpdateEnable = int.Parse(cmd.CmdArgs[3]);
							break;

						case "SetZCompLoc":
							PixelProcessState.ZCompLocBeforeTex = int.Parse(cmd.CmdArgs[1]);
							break;

						case "SetFog":
							PixelProcessState.FogType = int.Parse(cmd.CmdArgs[1]);
							PixelProcessState.FogStartZ = MyUtils.FloatParse(cmd.CmdArgs[2]);
							PixelProcessState.FogEndZ = MyUtils.FloatParse(cmd.CmdArgs[3]);
							PixelProcessState.FogNearZ = MyUtils.FloatParse(cmd.CmdArgs[4]);
							PixelProcessState.FogFarZ = MyUtils.FloatParse(cmd.CmdArgs[5]);
							// Colour arguments here and in the TEV and channel colour commands are
							// hexadecimal text.
							PixelProcessState.FogColour = Convert.ToInt32(cmd.CmdArgs[6], 16);
							break;

						case "SetFogRangeAdj":
							PixelProcessState.FogRangeAdjEnable = int.Parse(cmd.CmdArgs[1]);
							PixelProcessState.FogRangeAdjCentre = int.Parse(cmd.CmdArgs[2]);
							break;

						case "SetViewport":
							TransAndMatrixState.ViewportX = MyUtils.FloatParse(cmd.CmdArgs[1]);
							TransAndMatrixState.ViewportY = MyUtils.FloatParse(cmd.CmdArgs[2]);
							TransAndMatrixState.ViewportW = MyUtils.FloatParse(cmd.CmdArgs[3]);
							TransAndMatrixState.ViewportH = MyUtils.FloatParse(cmd.CmdArgs[4]);
							TransAndMatrixState.ViewportNear = MyUtils.FloatParse(cmd.CmdArgs[5]);
							TransAndMatrixState.ViewportFar = MyUtils.FloatParse(cmd.CmdArgs[6]);
							break;

						case "SetProjection":
							// Arguments 1..16 are the matrix values in order and argument 17 is
							// the projection type, so this command needs 18 entries.
							for (int i = 0; i < 16; i++)
							{
								TransAndMatrixState.ProjectionMtx(i,MyUtils.FloatParse(cmd.CmdArgs[i+1]));
							}
							TransAndMatrixState.ProjectionType = int.Parse(cmd.CmdArgs[17]);
							break;

						case "SetIndTexMtx":
							// Argument 1 selects the matrix, arguments 2..7 fill its six values
							// and argument 8 is its scale.
							int matrix = int.Parse(cmd.CmdArgs[1]);
							for (int i = 0; i < 6; i++)
							{
								IndirectTexState.IndTexMtx(matrix,i,MyUtils.FloatParse(cmd.CmdArgs[i+2]));
							}
							IndirectTexState.IndTexMtxScale(matrix,int.Parse(cmd.CmdArgs[8]));
							break;

						case "SetIndTexOrder":
							IndirectTexState.SetIndTexOrder(
								int.Parse(cmd.CmdArgs[1]),
								int.Parse(cmd.CmdArgs[2]),
								int.Parse(cmd.CmdArgs[3]));
							break;

						case "SetIndTexCoordScale":
							IndirectTexState.SetIndTexCoordScale(
								int.Parse(cmd.CmdArgs[1]),
								int.Parse(cmd.CmdArgs[2]),
								int.Parse(cmd.CmdArgs[3]));
							break;

						// The TEV state and the indirect-texture state both record direct mode for
						// the stage given in argument 1.
						case "SetTevDirect":
							TEVState.SetTevDirect(int.Parse(cmd.CmdArgs[1]));
							IndirectTexState.SetTevDirect(int.Parse(cmd.CmdArgs[1]));
							break;

						case "SetTevIndirect":
							TEVState.SetTevIndirect(
								int.Parse(cmd.CmdArgs[1]));
							IndirectTexState.SetTevIndirect(
								int.Parse(cmd.CmdArgs[1]),
								int.Parse(cmd.CmdArgs[2]),
								int.Parse(cmd.CmdArgs[3]),
								int.Parse(cmd.CmdArgs[4]),
								int.Parse(cmd.CmdArgs[5]),
								int.Parse(cmd.CmdArgs[6]),
								int.Parse(cmd.CmdArgs[7]),
								int.Parse(cmd.CmdArgs[8]),
								int.Parse(cmd.CmdArgs[9]),
								int.Parse(cmd.CmdArgs[10]));
							break;

						case "SetTevSwapModeTable":
							TEVState.SetTevSwapModeTable(
								int.Parse(cmd.CmdArgs[1]),
								int.Parse(cmd.CmdArgs[2]),
								int.Parse(cmd.CmdArgs[3]),
								int.Parse(cmd.CmdArgs[4]),
								int.Parse(cmd.CmdArgs[5]));
							break;

						case "TextureSlot":
							int map = int.Parse(cmd.CmdArgs[1]);
							int index = int.Parse(cmd.CmdArgs[2]);
							// Records which texture index is bound to map slot map, through the
							// texture state's indexer.
							TextureState[map] = index;
							break;

						case "LoadPosMtxImm":
							// The matrix id comes after the 12 values, at argument 13; values
							// 1..12 go to indices 0..11.
							int mtx = int.Parse(cmd.CmdArgs[13]);
							for (int i = 0; i < 12; i++)
							{
								TransAndMatrixState.PosMtx(mtx,i,MyUtils.FloatParse(cmd.CmdArgs[i+1]));
							}
							break;

						case "LoadNrmMtxImm":
							int nrm = int.Parse(cmd.CmdArgs[13]);
							int col = 0;
							for (int i = 0; i < 12; i++)
							{
								// The fourth value of each group of four is skipped. i = 0..2
								// gives col 0..2, i = 3 is skipped, i = 4..6 gives col 3..5, and i
								// = 8..10 gives col 6..8, leaving nine normal-matrix entries.
								if ((i & 3) < 3)
								{			
									TransAndMatrixState.NrmMtx(nrm,col,MyUtils.FloatParse(cmd.CmdArgs[i+1]));
									col++;
								}
							}
							break;

						case "LoadTexMtxImm2x4":
							// The eight values are arguments 1..8 and the matrix id is argument 9.
							int texmtx = int.Parse(cmd.CmdArgs[9]);
							for (int i = 0; i < 8; i++)
							{			
								TransAndMatrixState.TexMtx2x4(texmtx,i,MyUtils.FloatParse(cmd.CmdArgs[i+1]));
							}
							break;

						case "LoadTexMtxImm3x4":
							// The twelve values are arguments 1..12 and the id is argument 13.
							// They go through the same TexMtx2x4 setter with indices 0..11.
							int texmtx12 = int.Parse(cmd.CmdArgs[13]);
							for (int i = 0; i < 12; i++)
							{			
								TransAndMatrixState.TexMtx2x4(texmtx12,i,MyUtils.FloatParse(cmd.CmdArgs[i+1]));
							}
							break;

						// TEV and Lighting params
						case "SetNumChans":
							LightingState.NumChans = int.Parse(cmd.CmdArgs[1]);
							break;

						case "SetNumTevStages":
							TEVState.NumTevStages = int.Parse(cmd.CmdArgs[1]);
							break;

						case "SetNumTexGens":
							TexCoordGenState.NumTexGens = int.Parse(cmd.CmdArgs[1]);
							break;

						case "SetNumIndStages":
							IndirectTexState.NumIndStages = int.Parse(cmd.CmdArgs[1]);
							break;

						case "SetTevOrder":
							TEVState.TevOrder(
								int.Parse(cmd.CmdArgs[1]),
								int.Parse(cmd.CmdArgs[2]),
								int.Parse(cmd.CmdArgs[3]),
								int.Parse(cmd.CmdArgs[4]));
							break;

						case "SetTevColorIn":
							TEVState.TevColorIn(
								int.Parse(cmd.CmdArgs[1]),
								int.Parse(cmd.CmdArgs[2]),
								int.Parse(cmd.CmdArgs[3]),
								int.Parse(cmd.CmdArgs[4]),
								int.Parse(cmd.CmdArgs[5]));
							break;

						case "SetTevColorOp":
							TEVState.TevColorOp(
								int.Parse(cmd.CmdArgs[1]),
								int.Parse(cmd.CmdArgs[2]),
								int.Parse(cmd.CmdArgs[3]),
								int.Parse(cmd.CmdArgs[4]),
								int.Parse(cmd.CmdArgs[5]),
								int.Parse(cmd.CmdArgs[6]));
							break;

						case "SetTevAlphaIn":
							TEVState.TevAlphaIn(
								int.Parse(cmd.CmdArgs[1]),
								int.Parse(cmd.CmdArgs[2]),
								int.Parse(cmd.CmdArgs[3]),
								int.Parse(cmd.CmdArgs[4]),
								int.Parse(cmd.CmdArgs[5]));
							break;

						case "SetTevAlphaOp":
							TEVState.TevAlphaOp(
								int.Parse(cmd.CmdArgs[1]),
								int.Parse(cmd.CmdArgs[2]),
								int.Parse(cmd.CmdArgs[3]),
								int.Parse(cmd.CmdArgs[4]),
								int.Parse(cmd.CmdArgs[5]),
								int.Parse(cmd.CmdArgs[6]));
							break;

						case "SetTevColor":	// Select, Colour
							TEVState.SetTEVColour(
								int.Parse(cmd.CmdArgs[1]),
								Convert.ToInt32(cmd.CmdArgs[2], 16));

							break;

						case "SetTevKColor":	// Select, Colour
							TEVState.SetTEVKColour(
								int.Parse(cmd.CmdArgs[1]),
								Convert.ToInt32(cmd.CmdArgs[2], 16));

							break;

						case "SetTevKColorSel":	// TexMap, KColour
							TEVState.SetTEVKColourSel(
								int.Parse(cmd.CmdArgs[1]),
								int.Parse(cmd.CmdArgs[2]));

							break;

						case "SetChanCtrl":
							// The seven integer arguments are passed to the channel setter in the
							// order they appear.
							LightingState.SetChanCtrl(int.Parse(cmd.CmdArgs[1]), int.Parse(cmd.CmdArgs[2]), int.Parse(cmd.CmdArgs[3]), int.Parse(cmd.CmdArgs[4]), int.Parse(cmd.CmdArgs[5]), int.Parse(cmd.CmdArgs[6]), int.Parse(cmd.CmdArgs[7]));
							break;
						case "SetChanMatColor":	// Chan, Colour
							LightingState.SetChanMatColour(
								int.Parse(cmd.CmdArgs[1]),
								Convert.ToInt32(cmd.CmdArgs[2], 16));
							break;
						case "SetChanAmbColor":	// Chan, Colour
							LightingState.SetChanAmbColour(
								int.Parse(cmd.CmdArgs[1]),
								Convert.ToInt32(cmd.CmdArgs[2], 16));
							break;
						case "SetTexCoordGen":	// TCG, Func, SrcParam, MtxSel
							TexCoordGenState.SetTexCoordGen(
								int.Parse(cmd.CmdArgs[1]),
								int.Parse(cmd.CmdArgs[2]), int.Parse(cmd.CmdArgs[3]), int.Parse(cmd.CmdArgs[4]));
							break;

						case "SetZTexture":
							TEVState.ZTextureOp = int.Parse(cmd.CmdArgs[1]);
							TEVState.ZTextureFmt = int.Parse(cmd.CmdArgs[2]);
							TEVState.ZTextureBias = int.Parse(cmd.CmdArgs[3]);
							break;

						case "SetAlphaCompare":
							TEVState.AlphaCompareComp0 = int.Parse(cmd.CmdArgs[1]);
							TEVState.AlphaCompareRef0 = int.Parse(cmd.CmdArgs[2]);
							TEVState.AlphaCompareOp = int.Parse(cmd.CmdArgs[3]);
							TEVState.AlphaCompareComp1 = int.Parse(cmd.CmdArgs[4]);
							TEVState.AlphaCompareRef1 = int.Parse(cmd.CmdArgs[5]);
							break;

						case "SetBlendMode":
							PixelProcessState.BlendModeType = int.Parse(cmd.CmdArgs[1]);
							PixelProcessState.BlendModeSrcFactor = int.Parse(cmd.CmdArgs[2]);
							PixelProcessState.BlendModeDstFactor = int.Parse(cmd.CmdArgs[3]);
							PixelProcessState.BlendModeOp = int.Parse(cmd.CmdArgs[4]);
							break;

						case "SetDither":
							PixelProcessState.Dither = int.Parse(cmd.CmdArgs[1]);
							break;

						case "SetPixelFmt":
							PixelProcessState.PixFmt = int.Parse(cmd.CmdArgs[1]);
							PixelProcessState.ZFmt = int.Parse(cmd.CmdArgs[2]);
							break;

						case "SetColorUpdate":
							PixelProcessState.ColourUpdate = int.Parse(cmd.CmdArgs[1]);
							break;

						case "SetAlphaUpdate":
							PixelProcessState.AlphaUpdate = int.Parse(cmd.CmdArgs[1]);
							break;

						case "SetTevSwapMode":
							TEVState.SetTevSwapMode(
								int.Parse(cmd.CmdArgs[1]),
								int.Parse(cmd.CmdArgs[2]),
								int.Parse(cmd.CmdArgs[3]));
							break;

						case "SetCurrentMtx":
							TransAndMatrixState.CurrentMtx = int.Parse(cmd.CmdArgs[1]);
							break;

						case "SetTexCopySrc":
							FrameBufferState.TexCopySrcLeft = int.Parse(cmd.CmdArgs[1]);
							FrameBufferState.TexCopySrcTop = int.Parse(cmd.CmdArgs[2]);
							FrameBufferState.TexCopySrcWd = int.Parse(cmd.CmdArgs[3]);
							FrameBufferState.TexCopySrcHt = int.Parse(cmd.CmdArgs[4]);
							break;

						case "SetTexCopyDst":
							FrameBufferState.TexCopyDstWd = int.Parse(cmd.CmdArgs[1]);
							FrameBufferState.TexCopyDstHt = int.Parse(cmd.CmdArgs[2]);
							FrameBufferState.TexCopyDstFmt = int.Parse(cmd.CmdArgs[3]);
							FrameBufferState.TexCopyDstMipmap = int.Parse(cmd.CmdArgs[4]);
							break;

						case "SetCopyFilter":
							{
								int filterp0p11 = 3;
								// The argument holding the vertical filter depends on the sample
								// pattern: argument 3 when it is 0, otherwise argument 26, after
								// the 24 sample values at 2-25.
								FrameBufferState.SamplePattern = int.Parse(cmd.CmdArgs[1]);
								if (FrameBufferState.SamplePattern != 0) {
									filterp0p11 = 26;
								}
								FrameBufferState.VfFilter = int.Parse(cmd.CmdArgs[filterp0p11]);
							}
							break;
						default:
							// An unhandled command name does not stop the replay. Only the first
							// one is recorded, because nothing is appended while
							// DebugMissingCommand already holds text.
							if (TextureState.DebugMissingCommand.Length == 0) 
							{
								TextureState.DebugMissingCommand.Append(cmd.CmdArgs[0]);
							}
							break;
	                    }
                }
            }
		}
		// Raising TVName and TVData changes makes bindings re-read the display text computed from
		// the replayed state.
		GeomAndVertsState.NotifyPropertyChanged("TVName");
		GeomAndVertsState.NotifyPropertyChanged("TVData");
		TransAndMatrixState.NotifyPropertyChanged("TVName");
		TransAndMatrixState.NotifyPropertyChanged("TVData");
		ClipAndCullState.NotifyPropertyChanged("TVName");
		ClipAndCullState.NotifyPropertyChanged("TVData");
		LightingState.NotifyPropertyChanged("TVName");
		LightingState.NotifyPropertyChanged("TVData");
		TexCoordGenState.NotifyPropertyChanged("TVName");
		TexCoordGenState.NotifyPropertyChanged("TVData");
		TextureState.NotifyPropertyChanged("TVName");
		TextureState.NotifyPropertyChanged("TVData");
		TEVState.NotifyPropertyChanged("TVName");
		TEVState.NotifyPropertyChanged("TVData");
		IndirectTexState.NotifyPropertyChanged("TVName");
		IndirectTexState.NotifyPropertyChanged("TVData");
		PixelProcessState.NotifyPropertyChanged("TVName");
		PixelProcessState.NotifyPropertyChanged("TVData");
		FrameBufferState.NotifyPropertyChanged("TVName");
		FrameBufferState.NotifyPropertyChanged("TVData");
		// The scissor properties belong to the manager itself, so they are raised through the
		// collection's own property-changed event.
		this.OnPropertyChanged(new PropertyChangedEventArgs("TVScissorRect"));
		this.OnPropertyChanged(new PropertyChangedEventArgs("TVScissorRectGeo"));
	}

}

/// <summary>
/// Converts an integer row state into a background brush for a WPF binding.
/// </summary>
public class BGConverter : System.Windows.Data.IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
		// Unboxing throws if value is null or is not a boxed int.
		int state = (int)value;
		switch (state)
		{
			// default falls through to case 0, so every value except 1 gets WhiteSmoke, and 1 gets
			// Gainsboro.
			default:
			case 0:
				break;
			case 1:
				return Brushes.Gainsboro;
		}
		return Brushes.WhiteSmoke;
	}

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Conversion is one-way only; a two-way binding would throw here.
        throw new NotSupportedException();
    }
}

} // namespace JaltaVo
