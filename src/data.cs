/*
 * Holds the game's shared state on one component: map size constants, a table that links each
 * obj_type to an editor sprite name and two flags, the stage grid buffer, the save record and a
 * set of scroll stop heights. Start fills a preset colour palette, resets the save record to
 * defaults, then overwrites it from the "candy1" file in persistentDataPath when that file exists.
 * Stage grids are stored as XML-serialized flat int arrays of MAPY_MAX*MAPX_MAX entries in
 * row-major order, in files named dr_st plus a three-digit number one above the stage index.
 * stage_data_load fills stage_buf, the editor reads and changes it, and stage_data_save writes it
 * back to persistentDataPath, which is searched before the bundled copies. Scroll stops live in
 * BALLMAX slots where -100000 marks a free slot.
 */
using System.IO;
using System.Xml.Serialization;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

/// <summary>
/// Pairs an object type with the sprite name drawn for it and two flags; rows are found by type
/// through sprite_objtype and objparam.
/// </summary>
public struct obj_parameter
{
	public obj_type type;
	public string edit_sp;
	public bool whiteok;
	public bool tile;
	public obj_parameter(obj_type type, string edit_sp, bool whiteok, bool tile)
	{
		this.type = type;
		this.edit_sp = edit_sp;
		this.whiteok = whiteok;
		this.tile = tile;
	}
}

public class data : MonoBehaviour
{
	public const float SCREEN_CHANGE_Y = 1388;

	public float camera_height { get; set; }
	public gamemode mode_next { get; set; }
	public gamemode mode_now { get; set; }

	/// <summary>
	/// MAPX_MAX and MAPY_MAX size stage_buf, map_collision and the flat stage file (9 * 40 = 360
	/// entries); OBJMAX caps objdata and the editor's sprites; BALLMAX sizes scr_stop_y.
	/// </summary>
	public const int BALLMAX = 10;
	public const int OBJMAX = 300;
	public const int MAPX_MAX = 9;
	public const int MAPY_MAX = 40;
	public const int STAGE_MAX = 150;

	/// <summary>
	/// A new float array starts as zeros, which set_scr_stop does not treat as free, so
	/// reset_scr_stop must run before stops are added.
	/// </summary>
	public float[] scr_stop_y = new float[BALLMAX];

	public Vector3 goal_pos { get; set; }
	public Vector3 goal_disp { get; set; }
	public int lost_alot { get; set; }
	public int goal_alot { get; set; }

	public int[] level_ex = { 50, 150, 300, 800, 1600, 2400 };
	public digroll_save dr_save1;

	public bool touch_ban { get; set; }
	public bool edit_mode { get; set; }

	public Color[] priset_color;

	/// <summary>
	/// Lookups scan this table from the top and take the first match, and objparam falls back to
	/// entry 0, so the NONE row must stay first.
	/// </summary>
	public obj_parameter[] obj_param = {
		new obj_parameter(obj_type.NONE, "edit04", false, false),
		new obj_parameter(obj_type.TILE, "edit05", true, true),
		new obj_parameter(obj_type.WHITE, "edit06", true, true),
		new obj_parameter(obj_type.FIX, "edit07", false, false),
		new obj_parameter(obj_type.FIX_LOWBOUND, "edit28", false, false),
		new obj_parameter(obj_type.BUMPER_L, "edit35", false, true),
		new obj_parameter(obj_type.BUMPER_R, "edit36", false, true),
		new obj_parameter(obj_type.DOT_YELLOW, "edit08", true, true),
		new obj_parameter(obj_type.DOT_BLUE, "edit09", true, true),
		new obj_parameter(obj_type.DOT_RED, "edit10", true, true),
		new obj_parameter(obj_type.BAG_BALL_Y, "edit21", true, true),
		new obj_parameter(obj_type.BAG_BALL_Y_AIR, "edit31", false, false),
		new obj_parameter(obj_type.BAG_BALL_B, "edit22", true, true),
		new obj_parameter(obj_type.BAG_BALL_B_AIR, "edit32", false, false),
		new obj_parameter(obj_type.BAG_BALL_R, "edit23", true, true),
		new obj_parameter(obj_type.BAG_BALL_R_AIR, "edit33", false, false),
		new obj_parameter(obj_type.DOT_T3_YELLOW, "edit16", false, false),
		new obj_parameter(obj_type.DOT_T3_BLUE, "edit17", false, false),
		new obj_parameter(obj_type.DOT_T3_RED, "edit18", false, false),
		new obj_parameter(obj_type.POLE, "edit30", false, true),
		new obj_parameter(obj_type.POLE_AIR, "edit29", false, false),
		new obj_parameter(obj_type.TREASURE, "edit24", true, true),
		new obj_parameter(obj_type.TREASURE_AIR, "edit34", false, false),
		new obj_parameter(obj_type.SCR_AIR, "edit37", false, false),
		new obj_parameter(obj_type.SCR_FIX, "edit38", false, true),
		new obj_parameter(obj_type.SCR_WHITE, "edit39", true, true),
		new obj_parameter(obj_type.DOT_YELLOW_AIR, "edit25", false, false),
		new obj_parameter(obj_type.DOT_BLUE_AIR, "edit26", false, false),
		new obj_parameter(obj_type.DOT_RED_AIR, "edit27", false, false),

		new obj_parameter(obj_type.COOKIE_R, "edit68", false, false),
		new obj_parameter(obj_type.COOKIE_MOON, "edit69", false, false),
		new obj_parameter(obj_type.COOKIE_PIPE, "edit70", false, false),

		new obj_parameter(obj_type.START_YELLOW_AIR, "edit01", false, false),
		new obj_parameter(obj_type.START_BLUE_AIR, "edit02", false, false),
		new obj_parameter(obj_type.START_RED_AIR, "edit03", false, false),
		new obj_parameter(obj_type.START_YELLOW, "edit41", true, true),
		new obj_parameter(obj_type.START_BLUE, "edit42", true, true),
		new obj_parameter(obj_type.START_RED, "edit43", true, true),

		new obj_parameter(obj_type.GOAL1, "edit11", false, false),
		new obj_parameter(obj_type.GOAL1YOKO, "edit14", false, false),
		new obj_parameter(obj_type.GOAL1TATE, "edit15", false, false),
		new obj_parameter(obj_type.GOAL2, "edit12", false, false),
		new obj_parameter(obj_type.GOAL2YOKO, "edit13", false, false),
		new obj_parameter(obj_type.GOAL2TATE, "edit40", false, false),
		new obj_parameter(obj_type.GOAL3, "edit44", false, false),
		new obj_parameter(obj_type.GOAL3YOKO, "edit45", false, false),
		new obj_parameter(obj_type.GOAL3TATE, "edit46", false, false),
		new obj_parameter(obj_type.GOAL4, "edit47", false, false),
		new obj_parameter(obj_type.GOAL4YOKO, "edit48", false, false),
		new obj_parameter(obj_type.GOAL4TATE, "edit49", false, false),
		new obj_parameter(obj_type.GOAL5, "edit50", false, false),
		new obj_parameter(obj_type.GOAL5YOKO, "edit51", false, false),
		new obj_parameter(obj_type.GOAL5ROUND, "edit52", false, false),
		new obj_parameter(obj_type.GOAL6, "edit53", false, false),
		new obj_parameter(obj_type.GOAL6YOKO, "edit54", false, false),
		new obj_parameter(obj_type.GOAL6TATE, "edit55", false, false),
		new obj_parameter(obj_type.GOAL7, "edit56", false, false),
		new obj_parameter(obj_type.GOAL7YOKO, "edit57", false, false),
		new obj_parameter(obj_type.GOAL7TATE, "edit58", false, false),
		new obj_parameter(obj_type.GOAL8, "edit59", false, false),
		new obj_parameter(obj_type.GOAL8YOKO, "edit60", false, false),
		new obj_parameter(obj_type.GOAL8TATE, "edit61", false, false),
		new obj_parameter(obj_type.GOAL9, "edit62", false, false),
		new obj_parameter(obj_type.GOAL9YOKO, "edit63", false, false),
		new obj_parameter(obj_type.GOAL9TATE, "edit64", false, false),
		new obj_parameter(obj_type.GOAL10, "edit65", false, false),
		new obj_parameter(obj_type.GOAL10YOKO, "edit66", false, false),
		new obj_parameter(obj_type.GOAL10TATE, "edit67", false, false),
		new obj_parameter(obj_type.GOAL10SUGAR1, "edit74", false, false),
		new obj_parameter(obj_type.GOAL10SUGAR2, "edit75", false, false),
		new obj_parameter(obj_type.GOAL11, "edit71", false, false),
		new obj_parameter(obj_type.GOAL11YOKO, "edit72", false, false),
		new obj_parameter(obj_type.GOAL11TATE, "edit73", false, false),
		new obj_parameter(obj_type.GOAL2MUD1, "edit77", false, false),
		new obj_parameter(obj_type.GOAL2MUD2, "edit78", false, false),
		new obj_parameter(obj_type.GOAL2MUD3, "edit79", false, false),
		new obj_parameter(obj_type.GOAL12, "edit80", false, false),
		new obj_parameter(obj_type.GOAL12YOKO, "edit81", false, false),
		new obj_parameter(obj_type.GOAL12ROUND, "edit82", false, false),
		new obj_parameter(obj_type.GOAL13, "edit83", false, false),
		new obj_parameter(obj_type.GOAL13YOKO, "edit84", false, false),
		new obj_parameter(obj_type.GOAL13TATE, "edit85", false, false),
	};


	/// <summary>
	/// Indexed [row, column], rows 0 to 39 and columns 0 to 8; each cell holds an (int)obj_type,
	/// and stage_buf_clear sets every cell to 0.
	/// </summary>
	public int[,] stage_buf = new int[MAPY_MAX, MAPX_MAX];
	public int[,] map_collision = new int[MAPY_MAX, MAPX_MAX];
	public obj_data[] objdata = new obj_data[300];

	public bool flg_eff_end { get; set; }

	/// <summary>
	/// The order matters: defaults are set before loading, so a missing save file leaves the
	/// defaults in place and a present one replaces the whole record.
	/// </summary>
	void Start()
	{
		// Twenty slots are allocated; each TryParseHtmlString call writes the parsed colour into
		// the slot it names.
		priset_color = new Color[20];

		ColorUtility.TryParseHtmlString("#000000", out priset_color[0]);
		ColorUtility.TryParseHtmlString("#FFFFFF", out priset_color[1]);

		ColorUtility.TryParseHtmlString("#FAD621", out priset_color[2]);
		ColorUtility.TryParseHtmlString("#00C7D9", out priset_color[3]);
		ColorUtility.TryParseHtmlString("#FF5500", out priset_color[4]);

		ColorUtility.TryParseHtmlString("#FF8CB2", out priset_color[5]);
		ColorUtility.TryParseHtmlString("#FFA64D", out priset_color[6]);
		ColorUtility.TryParseHtmlString("#3090F0", out priset_color[7]);
		ColorUtility.TryParseHtmlString("#66CC66", out priset_color[8]);
		ColorUtility.TryParseHtmlString("#E64545", out priset_color[9]);
		ColorUtility.TryParseHtmlString("#A653A4", out priset_color[10]);
		ColorUtility.TryParseHtmlString("#EB7700", out priset_color[11]);
		ColorUtility.TryParseHtmlString("#FAEC21", out priset_color[12]);
		ColorUtility.TryParseHtmlString("#FFB3B3", out priset_color[13]);
		ColorUtility.TryParseHtmlString("#FF5500", out priset_color[16]);
		ColorUtility.TryParseHtmlString("#28BFCC", out priset_color[15]);
		ColorUtility.TryParseHtmlString("#AAE65C", out priset_color[14]);
		ColorUtility.TryParseHtmlString("#FFF8E3", out priset_color[17]);
		ColorUtility.TryParseHtmlString("#262626", out priset_color[18]);

		edit_mode = false;

		init_save_data();
		data_load();

	}


	/// <summary>
	/// Only type, position and counter are reset on each of the OBJMAX entries; other fields of
	/// obj_data keep their values.
	/// </summary>
	public void all_obj_reset()
	{
		for (int i = 0; i < OBJMAX; i++)
		{
			objdata[i].type = obj_type.NONE;
			objdata[i].mx = 0;
			objdata[i].my = 0;
			objdata[i].cnt = 0;
		}
	}

	/// <summary>
	/// Fields not set here keep whatever value dr_save1 already holds.
	/// </summary>
	public void init_save_data()
	{
		dr_save1.sound = sound_mode.ALLON;
		dr_save1.best_score = 0;
		dr_save1.total_score = 0;
		dr_save1.bgm_num = 0;
		dr_save1.review_ended = false;
	}

	/// <summary>
	/// Only the file is removed; dr_save1 in memory is unchanged, so the next data_save writes it
	/// out again.
	/// </summary>
	public void file_delete()
	{
		string file1 = Application.persistentDataPath + "/candy1";
		if (File.Exists(file1))
		{
			File.Delete(file1);
		}
	}

	/// <summary>
	/// Returns without changing dr_save1 when no file exists; otherwise the whole record is
	/// replaced by the deserialized one, and malformed XML makes Deserialize throw out of this
	/// method.
	/// </summary>
	public void data_load()
	{
		string file1 = Application.persistentDataPath + "/candy1";
		if (File.Exists(file1))
		{
		}
		else
		{
			Debug.Log("セーブファイルがありません");
			return;
		}
		XmlSerializer serializer = new XmlSerializer(typeof(digroll_save));
		FileStream fs = new FileStream(file1, FileMode.OpenOrCreate);
		using (fs)
		{
			dr_save1 = (digroll_save)serializer.Deserialize(fs);
			Debug.Log("ロードしました");
		}
		fs.Close();
	}

	public void data_save()
	{
		XmlSerializer serializer = new XmlSerializer(typeof(digroll_save));
		// FileMode.Create truncates an existing file, so the file ends up holding only the new
		// XML.
		FileStream fs = new FileStream(Application.persistentDataPath + "/candy1", FileMode.Create);
		using (fs)
		{
			serializer.Serialize(fs, dr_save1);
			Debug.Log("セーブしました。");
		}
	}

	//
	// ステージデータ
	//

	public bool exist_stage_data(int num)
	{
		// num is zero-based while file names are one-based with three digits: num 0 checks
		// dr_st001 and num 149 checks dr_st150. An edited copy in persistentDataPath is checked
		// before the bundled one.
		string file1 = Application.persistentDataPath + string.Format("/dr_st{0:D3}", num + 1);
		if (File.Exists(file1))
		{
			return true;
		}
		file1 = Application.streamingAssetsPath + string.Format("/dr_st{0:D3}", num + 1);
		if (File.Exists(file1))
		{
			return true;
		}
		return false;
	}

	public void stage_buf_clear()
	{
		for (int y = 0; y < MAPY_MAX; y++)
		{
			for (int x = 0; x < MAPX_MAX; x++)
			{
				stage_buf[y, x] = 0;
			}
		}
	}

	/// <summary>
	/// Reads the copy in persistentDataPath when there is one, as exist_stage_data looks first, and
	/// otherwise the bundled stage through a jar URL, which fits the Android package layout.
	/// </summary>
	public void stage_data_load(int num)
	{
		// Holds the row-major flat array read from the file before it is unpacked into the grid.
		int[] buf1 = new int[MAPY_MAX * MAPX_MAX];
		string file1 = "jar:file://" + Application.dataPath + string.Format("!/assets/dr_st{0:D3}", num + 1);
		string file_save = Application.persistentDataPath + string.Format("/dr_st{0:D3}", num + 1);
		if (File.Exists(file_save))
		{
			file1 = "file://" + file_save;
		}
		using WWW www1 = new WWW(file1);
		// Waits in place until the request completes, so the method finishes synchronously within
		// the calling frame.
		while(!www1.isDone) { }
		if (www1.isDone)
		{
			// The file holds an XML-serialized int array, the same form stage_data_save writes.
			XmlSerializer serializer = new XmlSerializer(typeof(int[]));
			StringReader textReader = new StringReader(www1.text);
			using (textReader)
			{
				buf1 = (int[])serializer.Deserialize(textReader);
			}
		}
		else
		{
			return;
		}
		// Unpacks row-major: cell (y=2, x=3) comes from buf1[2 * 9 + 3] = buf1[21], so the file
		// must hold at least 360 entries or the copy throws.
		for (int y = 0; y < MAPY_MAX; y++)
		{
			for (int x = 0; x < MAPX_MAX; x++)
			{
				stage_buf[y, x] = buf1[y * MAPX_MAX + x];
			}
		}
	}

	/// <summary>
	/// Copies the bundled stage to the fixed name stage_buf4play, overwriting any earlier copy, and
	/// does nothing when the bundled file is missing.
	/// </summary>
	public void stage_data_copy(int num)
	{
		string file_to = Application.persistentDataPath + string.Format("/stage_buf4play");
		string file_fm = Application.streamingAssetsPath + string.Format("/dr_st{0:D3}", num + 1);

		if (!File.Exists(file_fm))
		{
			return; //そもそも元データを読み込めない…
		}
		File.Copy(file_fm, file_to, true);
	}

	/// <summary>
	/// Copies a bundled stage into a slot shifted by plus: num 4 with plus 10 copies dr_st005 to
	/// dr_st015. File.Copy without overwrite throws when the target already exists.
	/// </summary>
	public void stage_data_rename_debug(int num, int plus)
	{
		string file_to = Application.persistentDataPath + string.Format("/dr_st{0:D3}", num + 1 + plus);
		string file_fm = Application.streamingAssetsPath + string.Format("/dr_st{0:D3}", num + 1);
		if (!File.Exists(file_fm))
		{
			return; //そもそも元データを読み込めない…
		}
		File.Copy(file_fm, file_to);
	}

	/// <summary>
	/// Flattens with the same row-major layout stage_data_load expects, so cell (y, x) goes to
	/// index y * 9 + x.
	/// </summary>
	public void stage_data_save(int num)
	{
		int[] buf1 = new int[MAPY_MAX * MAPX_MAX];
		for (int y = 0; y < MAPY_MAX; y++)
		{
			for (int x = 0; x < MAPX_MAX; x++)
			{
				buf1[y * MAPX_MAX + x] = stage_buf[y, x];
			}
		}

		XmlSerializer serializer = new XmlSerializer(typeof(int[]));
		// The stage is written to persistentDataPath, where stage_data_load and exist_stage_data
		// look first, so a saved stage takes the place of the bundled one.
		FileStream fs = new FileStream(Application.persistentDataPath + string.Format("/dr_st{0:D3}", num + 1), FileMode.Create);
		using (fs)
		{
			serializer.Serialize(fs, buf1);
		}
	}

	//
	// tool

	public string sprite_objtype(obj_type type1)
	{
		for (int i = 0; i < obj_param.Length; i++)
		{
			if (type1 == obj_param[i].type)
			{
				return obj_param[i].edit_sp;
			}
		}
		return null;
	}

	/// <summary>
	/// Unknown types yield entry 0, the NONE row, rather than an error.
	/// </summary>
	public obj_parameter objparam(obj_type type1)
	{
		for (int i = 0; i < obj_param.Length; i++)
		{
			if (type1 == obj_param[i].type)
			{
				return obj_param[i];
			}
		}
		return obj_param[0];
	}

	public void reset_scr_stop()
	{
		for (int i = 0; i < BALLMAX; i++)
		{
			scr_stop_y[i] = -100000;
		}
	}

	/// <summary>
	/// Fills the first free slot; when all BALLMAX slots are taken the new height is dropped
	/// without notice.
	/// </summary>
	public void set_scr_stop(float yy)
	{
		for (int i = 0; i < BALLMAX; i++)
		{
			if (scr_stop_y[i] <= -100000)
			{
				scr_stop_y[i] = yy;
				return;
			}
		}
	}
	/// <summary>
	/// Uses a strict comparison against -100000, so with every slot free it returns -100000.
	/// </summary>
	public float top_scr_stop()
	{
		float max_stop = -100000f;
		for (int i = 0; i < BALLMAX; i++)
		{
			if (scr_stop_y[i] > max_stop)
			{
				max_stop = scr_stop_y[i];
			}
		}
		return max_stop;
	}
	public void del_top_scr_stop()
	{
		// 一番上の停止しているスクロールポイントを削除する
		float max_stop = -100000f;
		// With every slot free no comparison succeeds, max_id stays 0, and slot 0 is simply marked
		// free again; on ties the lowest index is cleared.
		int max_id = 0;
		for (int i = 0; i < BALLMAX; i++)
		{
			if (scr_stop_y[i] > max_stop)
			{
				max_stop = scr_stop_y[i];
				max_id = i;
			}
		}
		scr_stop_y[max_id] = -100000f;
		return;
	}

	/// <summary>
	/// Both Simplified and Traditional Chinese receive the simplified string; every other language
	/// gets the English one.
	/// </summary>
	public string string_localize(string japanese, string english, string china_simple)
	{
		if (Application.systemLanguage == SystemLanguage.Japanese)
		{
			return japanese;
		}
		if (Application.systemLanguage == SystemLanguage.ChineseSimplified)
		{
			return china_simple;
		}
		if (Application.systemLanguage == SystemLanguage.ChineseTraditional)
		{
			return china_simple;
		}
		return english;
	}

}
