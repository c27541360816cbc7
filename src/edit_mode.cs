/*
 * Stage editor that shows the shared stage_buf as sprites and changes it by touch. Start draws one
 * sprite for each non-empty cell of the data component's stage_buf; each frame, a touch that lands
 * inside the grid replaces that cell's sprite and writes the selected current_gimmik into
 * stage_buf. objs keeps up to OBJMAX spawned sprites, and map_objnum maps each grid cell to its
 * index in objs, with -1 for an empty cell. block_pos and rootblock_pos convert between
 * root_block's local space and grid cells on a diamond layout.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class edit_mode : MonoBehaviour
{
	[SerializeField]
	GameObject ui_edit;
	[SerializeField]
	GameObject ui_page;
	[SerializeField]
	GameObject cursor1;

	[SerializeField]
	GameObject root_block;
	[SerializeField]
	Text text_stage;

	/// <summary>
	/// Sorting order passed to effect_controller.touch1 with every touch effect.
	/// </summary>
	int order1 = 301;

	start_controller start1 = null;
	data data1 = null;
	effect_controller effect1 = null;
	sound_controller sound1 = null;

	public obj_type current_gimmik;


	private Vector2 current_mpos;
	private GameObject[] objs;
	public int[,] map_objnum;

	/// <summary>
	/// All four controllers come from the one object named script_controller_start; Awake runs
	/// before Start, so data1 is ready when map_make reads stage_buf.
	/// </summary>
	void Awake()
	{
		start1 = GameObject.Find("script_controller_start").GetComponent<start_controller>();
		sound1 = GameObject.Find("script_controller_start").GetComponent<sound_controller>();
		effect1 = GameObject.Find("script_controller_start").GetComponent<effect_controller>();
		data1 = GameObject.Find("script_controller_start").GetComponent<data>();
	}

	void Start()
	{
		QualitySettings.vSyncCount = 1;//垂直同期
		Application.targetFrameRate = 60;

		ui_edit.transform.localPosition = new Vector3(0, -data1.camera_height+180, 0);

		// 初期設定
		cursor1.transform.localPosition = ui_page.transform.Find("btn_gim0").localPosition;

		current_gimmik = obj_type.NONE;

		text_stage.text = string.Format("{0}", start1.current_stage + 1);

		// Both arrays must exist before clear_all and map_make, which index into them.
		map_objnum = new int[data.MAPY_MAX, data.MAPX_MAX];
		objs = new GameObject[data.OBJMAX];
		clear_all();
		map_make();

	}
	void OnDestroy()
	{
		clear_all();
	}

	public void quit_edit_mode()
	{
		data1.mode_next = gamemode.START_FIRST;
		data1.edit_mode = false;
	}

	void Update()
	{
		touch_input();
	}

	// stage_bufからマップを構成する
	void map_make()
	{
		for (int i = 0; i < data.MAPY_MAX; i++)
		{
			for (int j = 0; j < data.MAPX_MAX; j++)
			{
				map_objnum[i, j] = -1;
			}
		}

		for (int y = 0; y < data.MAPY_MAX; y++)
		{
			for (int x = 0; x < data.MAPX_MAX; x++)
			{
				if (data1.stage_buf[y, x] == (int)obj_type.NONE) continue;
				set_gimmik((obj_type)data1.stage_buf[y, x], new Vector2(x, y));
			}
		}
	}

	/// <summary>
	/// Takes the first null slot in objs; Unity's == reports destroyed objects as null, so slots
	/// freed by del_gimmik become reusable. Returns null, leaving map_objnum unchanged, when the
	/// type has no sprite or all OBJMAX slots are in use.
	/// </summary>
	GameObject set_gimmik(obj_type type, Vector2 mpos)
	{
		string str = null;

		Vector2 blockpos = rootblock_pos(mpos);

		str = data1.sprite_objtype(type);
		if (str == null) return null;

		for (int i = 0; i < data.OBJMAX; i++)
		{
			if (objs[i] == null)
			{
				objs[i] = Instantiate(Resources.Load<GameObject>("pf_sprite"));
				objs[i].GetComponent<SpriteRenderer>().sprite = start1.sprite_data(str);
				objs[i].transform.SetParent(root_block.transform);
				objs[i].transform.localScale = 2.66f * Vector3.one;
				// z grows by 80 per row, so each row sits at its own depth.
				objs[i].transform.localPosition = new Vector3(blockpos.x, blockpos.y, mpos.y * 80);
				map_objnum[(int)mpos.y, (int)mpos.x] = i;
				return objs[i];
			}
		}
		Debug.Log("gimmik 生成できず");
		return null;
	}
	/// <summary>
	/// Destroys the cell's sprite and marks the cell empty; stage_buf is left for the caller to
	/// update.
	/// </summary>
	void del_gimmik(Vector2 mpos)
	{
		int num = map_objnum[(int)mpos.y, (int)mpos.x];
		if (num == -1) return;

		Destroy(objs[num]);
		map_objnum[(int)mpos.y, (int)mpos.x] = -1;
	}
	// 生成したオブジェクトを全て消す
	void clear_all()
	{
		for (int i = 0; i < data.OBJMAX; i++)
		{
			Destroy(objs[i]);
		}
	}

	//  world位置からblock位置に変換する
	public Vector2  block_pos( Vector2 posw)
	{
		// Casting to int truncates toward zero, so adding or subtracting 80 by sign rounds each
		// coordinate to the nearest multiple of 160 (the even cells). The diagonal tests on the
		// remainder then step to a neighbouring odd cell. For example, (85, -85) gives xx=1,
		// yy=-1, remainder (-75, 75), and xw-yw=-150 moves to cell (1, 1), whose centre is (80,
		// -80).
		int xx, yy;
		float xw, yw;

		if (posw.x > 0)
			xx = (int)((posw.x + 80) / 160.0f);
		else
			xx = (int)((posw.x - 80) / 160.0f);

		if (posw.y > 0)
			yy = (int)((posw.y + 80) / 160.0f);
		else
			yy = (int)((posw.y - 80) / 160.0f);

		xw = posw.x - xx * 160;
		yw = posw.y - yy * 160;

		int map_x = (xx * 2);
		int map_y = (yy * 2);
		if (xw + yw > 80)
		{
			map_x++;
			map_y++;
		}
		if (xw + yw < -80)
		{
			map_x--;
			map_y--;
		}
		if (xw - yw > 80)
		{
			map_x++;
			map_y--;
		}
		if (xw - yw < -80)
		{
			map_x--;
			map_y++;
		}

		// y is negated so rows grow downward, matching rootblock_pos.
		return new Vector2(map_x, -map_y);
	}

	/// <summary>
	/// Inverse of block_pos for cell centres: cell (1, 1) sits at (80, -80).
	/// </summary>
	public Vector2 rootblock_pos(Vector2 posb)
	{
		return new Vector2(posb.x * 80, posb.y * -80);
	}

	/// <summary>
	/// Pages are 640 units apart; any value other than 1, 2 or 3 is ignored.
	/// </summary>
	public void page_change(int page)
	{
		if (page == 1)
		{
			ui_page.transform.DOMoveX(0, 0.2f);
		}
		if (page == 2)
		{
			ui_page.transform.DOMoveX(-640, 0.2f);
		}
		if (page == 3)
		{
			ui_page.transform.DOMoveX(-1280, 0.2f);
		}
	}

	public void cursor_pos(Vector3 pos)
	{
		cursor1.transform.localPosition = pos;
	}

	public void scroll_down()
	{
		float ypos = root_block.transform.localPosition.y+400;
		root_block.transform.DOMoveY(ypos, 0.2f).SetEase(Ease.Linear);
	}
	
	public void scroll_up()
	{
		float ypos = root_block.transform.localPosition.y - 400;
		root_block.transform.DOMoveY(ypos, 0.2f).SetEase(Ease.Linear);
	}

	// -------- Touch input

	void touch_input()
	{
		// While touch_ban is set, no touch reaches the grid.
		if (data1.touch_ban) return;

		foreach (Touch t in Input.touches)
		{
			int fingerID = t.fingerId;
			switch (t.phase)
			{
				case TouchPhase.Began:

					Vector3 pos1 = Camera.main.ScreenToWorldPoint(t.position);

					effect1.touch1(new Vector2(pos1.x, pos1.y), order1);

					//表示外
					if (pos1.y < -data1.camera_height + 360) return;
					// These checks use return, not break, so any remaining touches in this frame
					// are also skipped.
					if (pos1.y > data1.camera_height - 80) return;

					// Converting into root_block's local space takes its scroll offset into
					// account before picking the cell.
					Vector3 posB = root_block.transform.InverseTransformPoint(pos1);
					current_mpos = block_pos(posB);

					// 境界線
					if (current_mpos.y < 0 || current_mpos.y >= data.MAPY_MAX) return;
					if (current_mpos.x < 0 || current_mpos.x >= data.MAPX_MAX) return;

					// 上書きの場合は古いのを消す

					del_gimmik(current_mpos);

					// Choosing NONE still places its "edit04" sprite; stage_buf is written even
					// when set_gimmik returns null.
					set_gimmik(current_gimmik, current_mpos);
					data1.stage_buf[(int)current_mpos.y, (int)current_mpos.x] = (int)current_gimmik;

					break;
				case TouchPhase.Moved:
					break;
				case TouchPhase.Stationary:
					break;
				case TouchPhase.Ended:
					break;
				case TouchPhase.Canceled:
					break;
			}
		}
	}

}
