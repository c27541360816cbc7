/*
 * Runs short-lived visual effects (sprites, text and LineRenderer rings and arcs) from a fixed
 * pool of 200 slots, where slot n is the same index into seq_sprite, eff_sprite and eff_datas.
 * Each public spawn method claims the lowest free slot, instantiates a prefab from Resources and
 * then drives it in one of two ways. Some build a DOTween sequence whose completion callback frees
 * the slot. Others set a type, a frame counter and an end_frame, which Update reads every frame to
 * redraw the line and to free the slot once the counter passes end_frame. Every release goes
 * through effect_reset, and reset_all and effect_reset_type apply it across slots. Start must run
 * before any spawn method, because it finds the start_controller and data components and allocates
 * the arrays.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Every object spawned here is destroyed only by this class, through effect_reset, whether it is
/// parented under root or under a caller's object. Sprite and text effects leave type at NONE.
/// GROUP slots end through their sequence's last callback. FINGER slots end only through
/// effect_reset_type or reset_all. The remaining types are redrawn frame by frame in Update.
/// </summary>
public class effect_controller : MonoBehaviour{
	/// <summary>
	/// Default parent for effects that take no parent argument: touch1, ball_out, logo, logo_wave
	/// and the dots of group_dot_diffusion_menu.
	/// </summary>
	[SerializeField] GameObject root;
	/// <summary>
	/// Supplies sprites by name through sprite_data, and now_score for result.
	/// </summary>
	start_controller start1;
	/// <summary>
	/// Supplies priset_color, camera_height and string_localize.
	/// </summary>
	data data1;

	/// <summary>
	/// When all 200 slots are active, every pooled spawn returns without doing anything, and group
	/// methods produce fewer pieces.
	/// </summary>
	const int EFFECT_MAX = 200;
	/// <summary>
	/// Only tween-driven effects assign this; effect_reset kills whatever sequence the slot last
	/// held.
	/// </summary>
	Sequence[] seq_sprite;
	/// <summary>
	/// Update reads the LineRenderer or SpriteRenderer of this object for frame-driven types, so a
	/// slot with such a type must hold an object.
	/// </summary>
	GameObject[] eff_sprite;
	/// <summary>
	/// Per-slot state. active marks the slot as claimed and type selects the Update branch. cnt
	/// counts Update calls since spawn, and end_frame is the count after which Update frees the
	/// slot. prm1 is a per-type parameter (target radius, base radius or frame delay), and var1 and
	/// var2 are the values that DOTween.To animates.
	/// </summary>
	eff_data[] eff_datas;
	/// <summary>
	/// push_button animates a caller's object that this class never destroys, so its sequence is
	/// kept out of the pool.
	/// </summary>
	Sequence seq_ui;



	/// <summary>
	/// Finds both helper components on the object named script_controller_start and allocates the
	/// parallel arrays. It then resets every slot so that each starts with active false and type
	/// NONE, which search_sprite_not_using and Update rely on.
	/// </summary>
	void Start () {
		start1 = GameObject.Find ("script_controller_start").GetComponent<start_controller> ();
		data1 = GameObject.Find ("script_controller_start").GetComponent<data> ();

		seq_sprite = new Sequence[EFFECT_MAX];
		eff_sprite = new GameObject[EFFECT_MAX];
		eff_datas = new eff_data[EFFECT_MAX];

		reset_all ();
	}



	/// <summary>
	/// Releases every slot so that no pooled tween or effect object created here is left running
	/// after the controller is gone.
	/// </summary>
	void OnDestroy() {
		reset_all ();
	}



	/// <summary>
	/// Frees all 200 slots. This includes looping FINGER effects, and the result, amazing and
	/// ribbon objects, which have no ending of their own.
	/// </summary>
	public void reset_all() {
		for (int i = 0; i < EFFECT_MAX; i++) {
			effect_reset (i);
		}
	}



	/// <summary>
	/// Clears the flags first so the slot is reusable at once, then stops its tweens and destroys
	/// its object. The null check skips the kill and Destroy when the slot has no object or, by
	/// Unity's overloaded comparison, when its object has already been destroyed.
	/// </summary>
	void effect_reset(int n) {
		eff_datas [n].active = false;
		eff_datas [n].type = eff_type.NONE;

		// Passing false kills the sequence where it stands, so its pending callbacks do not run.
		// Those callbacks would otherwise call effect_reset again or spawn more rings.
		seq_sprite [n].Kill (false);
		if (eff_sprite [n] != null) {
			eff_sprite [n].transform.DOKill (false);
			Destroy (eff_sprite [n]);
		}
	}



	/// <summary>
	/// This is the way to remove the endlessly looping FINGER effect, which Update never ends.
	/// Resetting GROUP slots stops a group sequence partway through, but rings it already spawned
	/// keep their own types and carry on.
	/// </summary>
	public void effect_reset_type(eff_type type) {
		for (int i = 0; i < EFFECT_MAX; i++) {
			if (eff_datas [i].type == type) {
				effect_reset (i);
			}
		}
	}



	/// <summary>
	/// Advances each frame-driven slot by one frame. The line types increment cnt, start their
	/// radius or angle tweens on the first frame and rebuild every point from var1, var2, prm1 and
	/// cnt. They free the slot once cnt exceeds end_frame, so end_frame 120 means 121 Update calls.
	/// NONE, FINGER and GROUP have no case and are left to their sequences.
	/// </summary>
	void Update () {
		for (int i = 0; i < EFFECT_MAX; i++) {
			switch (eff_datas [i].type) {
			case eff_type.NONE:
				break;



			case eff_type.CIRCLE:
				eff_datas [i].cnt++;
				// Spawn sets cnt to 0 and cnt is incremented first, so this branch runs only on
				// the slot's first Update, and the radius tween starts here rather than at spawn.
				if (eff_datas [i].cnt == 1) {
					eff_sprite [i].SetActive (true);
					// ii is a per-iteration copy, so the getter and setter closures keep
					// addressing this slot after the shared loop variable moves on.
					int ii = i;
					eff_datas [i].var1 = 10f;
					// Tweens the radius from 10 up to prm1 over 2 s. The tween targets the sprite's
					// transform, so the DOKill in effect_reset stops it when the slot is freed.
					DOTween.To (() => eff_datas [ii].var1, x => eff_datas [ii].var1 = x, eff_datas [i].prm1, 2f)
						.SetEase (Ease.OutQuart).SetTarget (eff_sprite [i].transform);
				}

				// var1 is the radius the tween animates; it is 10 until the tween's first step.
				float radius1 = eff_datas [i].var1;
				// This width replaces the 1 set at spawn, and it is reapplied on every frame.
				float width1 = 6f;

				LineRenderer line_renderer1 = eff_sprite [i].GetComponent<LineRenderer> ();
				// With the 24 points set in circle the step is 15 degrees; loop = true joins the
				// last point back to the first.
				float angle_step1 = 360f / line_renderer1.positionCount;
				for (int j = 0; j < line_renderer1.positionCount; j++) {
					line_renderer1.startWidth = width1;
					line_renderer1.endWidth = width1;
					// Point j lies at j * step degrees on a circle of radius var1 in local space.
					// For example, radius 50 and j = 6 give 90 degrees, about (0, 50, 0).
					line_renderer1.SetPosition (j, new Vector3 (radius1 * Mathf.Cos (j * angle_step1 * Mathf.PI / 180f), radius1 * Mathf.Sin (j * angle_step1 * Mathf.PI / 180f), 0f));
				}

				// The end is counted in frames, not tied to the 2-second tweens.
				if (eff_datas [i].cnt > eff_datas [i].end_frame) {
					effect_reset (i);
				}
				break;



			case eff_type.CIRCLE_BOUND:
				eff_datas [i].cnt++;
				if (eff_datas [i].cnt == 1) {
					eff_sprite [i].SetActive (true);
					int ii = i;
					eff_datas [i].var1 = 10f;
					// OutElastic overshoots prm1 and settles within 0.6 seconds, which gives the
					// bounce.
					DOTween.To (() => eff_datas [ii].var1, x => eff_datas [ii].var1 = x, eff_datas [i].prm1, 0.6f)
						.SetEase (Ease.OutElastic).SetTarget (eff_sprite [i].transform);
				}

				float radius2 = eff_datas [i].var1;
				float width2 = 4f;

				LineRenderer line_renderer2 = eff_sprite [i].GetComponent<LineRenderer> ();
				// circle_bound sets 18 points, so the step here is 20 degrees.
				float angle_step2 = 360f / line_renderer2.positionCount;
				for (int j = 0; j < line_renderer2.positionCount; j++) {
					line_renderer2.startWidth = width2;
					line_renderer2.endWidth = width2;
					line_renderer2.SetPosition (j, new Vector3 (radius2 * Mathf.Cos (j * angle_step2 * Mathf.PI / 180f), radius2 * Mathf.Sin (j * angle_step2 * Mathf.PI / 180f), 0f));
				}

				if (eff_datas [i].cnt > eff_datas [i].end_frame) {
					effect_reset (i);
				}
				break;



			case eff_type.CIRCLE_APPEAR:
				eff_datas [i].cnt++;
				if (eff_datas [i].cnt == 1) {
					eff_sprite [i].SetActive (true);
					int ii = i;
					// This type ignores prm1: every appear ring grows from 16 to a fixed 80 over 2
					// seconds.
					eff_datas [i].var1 = 16f;
					DOTween.To (() => eff_datas [ii].var1, x => eff_datas [ii].var1 = x, 80f, 2f)
						.SetEase (Ease.OutQuart).SetTarget (eff_sprite [i].transform);
				}

				float radius3 = eff_datas [i].var1;
				float width3 = 4f;

				LineRenderer line_renderer3 = eff_sprite [i].GetComponent<LineRenderer> ();
				float angle_step3 = 360f / line_renderer3.positionCount;
				for (int j = 0; j < line_renderer3.positionCount; j++) {
					line_renderer3.startWidth = width3;
					line_renderer3.endWidth = width3;
					line_renderer3.SetPosition (j, new Vector3 (radius3 * Mathf.Cos (j * angle_step3 * Mathf.PI / 180f), radius3 * Mathf.Sin (j * angle_step3 * Mathf.PI / 180f), 0f));
				}

				if (eff_datas [i].cnt > eff_datas [i].end_frame) {
					effect_reset (i);
				}
				break;



			case eff_type.CIRCLE_TUTO:
				eff_datas [i].cnt++;
				if (eff_datas [i].cnt == 1) {
					eff_sprite [i].SetActive (true);
					int ii = i;
					// The tutorial ring grows from 8 to 30 in 0.5 seconds, and its end_frame of 40
					// ends it early.
					eff_datas [i].var1 = 8f;
					DOTween.To (() => eff_datas [ii].var1, x => eff_datas [ii].var1 = x, 30f, 0.5f)
						.SetEase (Ease.OutQuart).SetTarget (eff_sprite [i].transform);
				}

				float radius4 = eff_datas [i].var1;
				float width4 = 3f;

				LineRenderer line_renderer4 = eff_sprite [i].GetComponent<LineRenderer> ();
				float angle_step4 = 360f / line_renderer4.positionCount;
				for (int j = 0; j < line_renderer4.positionCount; j++) {
					line_renderer4.startWidth = width4;
					line_renderer4.endWidth = width4;
					line_renderer4.SetPosition (j, new Vector3 (radius4 * Mathf.Cos (j * angle_step4 * Mathf.PI / 180f), radius4 * Mathf.Sin (j * angle_step4 * Mathf.PI / 180f), 0f));
				}

				if (eff_datas [i].cnt > eff_datas [i].end_frame) {
					effect_reset (i);
				}
				break;



			case eff_type.ARCMOVE:
				eff_datas [i].cnt++;
				if (eff_datas [i].cnt == 1) {
					// var1 is the head angle, sweeping from 0 to 360 over 1.5 s. var2 is the tail
					// angle, held at 0 for 0.5 s and then moved linearly to 310 over 1 s. Both
					// finish together, leaving a 50-degree arc from 310 to 360.
					eff_datas [i].var1 = 0f;
					eff_datas [i].var2 = 0f;
					int ii = i;
					DOTween.To (() => eff_datas [ii].var1, x => eff_datas [ii].var1 = x, 360f, 1.5f)
						.SetEase (Ease.OutQuart).SetTarget (eff_sprite [i].transform);
					DOTween.To (() => eff_datas [ii].var2, x => eff_datas [ii].var2 = x, 310f, 1f)
						.SetEase (Ease.Linear).SetDelay(0.5f).SetTarget (eff_sprite [i].transform);
				}

				// Here prm1 is a fixed radius; only the angles move.
				float radius6 = eff_datas [i].prm1;
				LineRenderer line_renderer6 = eff_sprite [i].GetComponent<LineRenderer> ();
				for (int j = 0; j < line_renderer6.positionCount; j++) {
					// Points are spread evenly from the tail toward the head, so the last point
					// sits on the head and the first is one step past the tail. For example, with
					// 16 points, head 200 and tail 40, j = 0 gives 50 degrees and j = 15 gives
					// 200.
					float angle6 = (eff_datas [i].var2 + (eff_datas [i].var1 - eff_datas [i].var2) * ((float)(j + 1) / line_renderer6.positionCount)) * Mathf.PI / 180f;
					line_renderer6.SetPosition (j, new Vector3 (radius6 * Mathf.Cos (angle6), radius6 * Mathf.Sin (angle6), 0f));
				}

				if (eff_datas [i].cnt > eff_datas [i].end_frame) {
					effect_reset (i);
				}
				break;



			case eff_type.GLASS:
				eff_datas [i].cnt++;
				// prm1 holds the start delay in frames. Until cnt reaches it the shard is fully
				// transparent, which staggers the shards of group_glass_diffusion.
				if (eff_datas [i].cnt < eff_datas [i].prm1) {
					eff_sprite [i].GetComponent<SpriteRenderer> ().color = Color.clear;
				} else {
					// The fade is linear over the whole life counted from spawn, not from the
					// delay. With delay 10 (end_frame 130), the shard appears at cnt 10 with alpha
					// 120/130, about 0.92, and reaches 0 at cnt 130.
					float alpha = ((float)eff_datas [i].end_frame - (float)eff_datas [i].cnt) / eff_datas [i].end_frame;
					// Once every 30 frames alpha is multiplied by 4 and clamped to 1 for a single
					// frame. At cnt 50 with delay 10, the base of about 0.62 becomes 1.
					if (eff_datas [i].cnt % 30 == 20) {
						alpha *= 4f;
						if (alpha > 1f) {
							alpha = 1f;
						}
					}
					// The tint stays fixed; only alpha changes from frame to frame.
					eff_sprite [i].GetComponent<SpriteRenderer> ().color = new Color (0.8f, 1f, 1f, alpha);

					// end_frame is always 120 more than the delay, so cnt can pass it only inside
					// this visible branch.
					if (eff_datas [i].cnt > eff_datas [i].end_frame) {
						effect_reset (i);
					}
				}
				break;



			case eff_type.CIRCLEWAVE:
				eff_datas [i].cnt++;

				LineRenderer line_renderer7 = eff_sprite [i].GetComponent<LineRenderer> ();
				// circle_wave sets 40 points, so the step is 9 degrees.
				float angle_step7 = 360f / line_renderer7.positionCount;
				for (int j = 0; j < line_renderer7.positionCount; j++) {
					// The radius grows 1.5 units per frame from the base prm1, plus a ripple.
					// sin(8 × point angle) puts 8 lobes around the ring, and sin(16 degrees × cnt)
					// swings their height within ±8 with a period of 22.5 frames. Example: prm1 20
					// and cnt 30 give a base of 65, and sin(480°) ≈ 0.87 makes the lobes about
					// ±6.9.
					float radius7 = 1.5f * eff_datas [i].cnt + eff_datas [i].prm1 + 8f * Mathf.Sin (16f * eff_datas [i].cnt * Mathf.PI / 180f) * Mathf.Sin (8f * j * angle_step7 * Mathf.PI / 180f);
					line_renderer7.SetPosition (j, new Vector3 (radius7 * Mathf.Cos (angle_step7 * j * Mathf.PI / 180f), radius7 * Mathf.Sin (angle_step7 * j * Mathf.PI / 180f), 0f));
				}

				if (eff_datas [i].cnt > eff_datas [i].end_frame) {
					effect_reset (i);
				}
				break;



			case eff_type.LOGOWAVE:
				eff_datas [i].cnt++;

				LineRenderer line_renderer8 = eff_sprite [i].GetComponent<LineRenderer> ();
				float angle_step8 = 360f / line_renderer8.positionCount;
				for (int j = 0; j < line_renderer8.positionCount; j++) {
					// The base stays at prm1 (120 from logo_wave). The ripple has 16 lobes and a
					// ±10 amplitude that cycles every 45 frames, advancing 8 degrees per frame.
					float radius8 = eff_datas [i].prm1 + 10 * Mathf.Sin (8f * eff_datas [i].cnt * Mathf.PI / 180f) * Mathf.Sin (16f * j * angle_step8 * Mathf.PI / 180f);
					line_renderer8.SetPosition (j, new Vector3 (radius8 * Mathf.Cos (angle_step8 * j * Mathf.PI / 180f), radius8 * Mathf.Sin (angle_step8 * j * Mathf.PI / 180f), 0f));
				}

				if (eff_datas [i].cnt > eff_datas [i].end_frame) {
					effect_reset (i);
				}
				break;
			}
		}
	}



	/// <summary>
	/// Scans linearly for the lowest-index slot whose active flag is false, and returns -1 when all
	/// 200 are claimed. Callers set active to true straight away, so repeated calls in one frame,
	/// as the group loops make, get distinct slots.
	/// </summary>
	int search_sprite_not_using() {
		for (int i = 0; i < EFFECT_MAX; i++) {
			if (eff_datas [i].active == false) {
				return i;
			}
		}
		return -1;
	}



	/// <summary>
	/// Tap sprite under root at the given sorting order. It grows from 0.7 to 0.8 while fading out
	/// over 0.8 s. type stays NONE, so Update never touches it.
	/// </summary>
	public void touch1(Vector3 pos, int order) {
		int n = search_sprite_not_using();
		if (n == -1) {
			return;
		}
		eff_datas [n].active = true;

		eff_sprite [n] = Instantiate (Resources.Load<GameObject> ("pf_sprite"));
		eff_sprite [n].transform.SetParent (root.transform);
		eff_sprite [n].GetComponent<SpriteRenderer> ().sortingOrder = order;
		eff_sprite [n].GetComponent<SpriteRenderer> ().sprite = start1.sprite_data ("effect1");
		eff_sprite [n].GetComponent<SpriteRenderer> ().color = Color.white;
		eff_sprite [n].transform.localPosition = pos;
		eff_sprite [n].transform.localScale = 0.7f * Vector3.one;
		eff_sprite [n].transform.localRotation = Quaternion.Euler (0, 0, 0);

		seq_sprite [n] = DOTween.Sequence ();
		seq_sprite [n].Append (eff_sprite [n].transform.DOScale (0.8f * Vector3.one, 0.8f)
			.SetEase(Ease.OutCubic));
		// Join runs the fade in parallel with the scale; only the fade carries the release
		// callback.
		seq_sprite [n].Join (eff_sprite [n].GetComponent<SpriteRenderer> ().DOFade (0f, 0.8f).OnComplete (() => {
			effect_reset (n);
		}));
	}



	/// <summary>
	/// Starts at full scale and 30% alpha, then shrinks to 0.4 while fading to 0 over 0.8 s before
	/// freeing itself. It sits at sorting order 100 under the caller's object.
	/// </summary>
	public void cookie_off(Vector3 pos, GameObject parent) {
		int n = search_sprite_not_using();
		if (n == -1) {
			return;
		}
		eff_datas [n].active = true;

		eff_sprite [n] = Instantiate (Resources.Load<GameObject> ("pf_sprite"));
		eff_sprite [n].transform.SetParent (parent.transform);
		eff_sprite [n].GetComponent<SpriteRenderer> ().sortingOrder = 100;
		eff_sprite [n].GetComponent<SpriteRenderer> ().sprite = start1.sprite_data ("cookie_off");
		eff_sprite [n].GetComponent<SpriteRenderer> ().color = new Color (1f, 1f, 1f, 0.3f);
		eff_sprite [n].transform.localPosition = pos;
		eff_sprite [n].transform.localScale = 1f * Vector3.one;
		eff_sprite [n].transform.localRotation = Quaternion.Euler (0, 0, 0);

		seq_sprite [n] = DOTween.Sequence ();
		seq_sprite [n].Append (eff_sprite [n].transform.DOScale (0.4f * Vector3.one, 0.8f)
			.SetEase(Ease.OutCubic));
		seq_sprite [n].Join (eff_sprite [n].GetComponent<SpriteRenderer> ().DOFade (0f, 0.8f).OnComplete (() => {
			effect_reset (n);
		}));
	}



	/// <summary>
	/// Type FINGER is set only so that effect_reset_type can find this slot: Update has no case for
	/// it and its sequence never completes. Each loop slides the finger from pos+(80,-70) to
	/// pos+(40,-30) in 0.3 s, spawns a circle_tuto ring at pos, then waits 0.8 s. That claims a new
	/// ring slot every 1.1 s.
	/// </summary>
	public void finger(Vector3 pos, GameObject parent) {
		int n = search_sprite_not_using();
		if (n == -1) {
			return;
		}
		eff_datas [n].active = true;
		eff_datas [n].type = eff_type.FINGER;

		eff_sprite [n] = Instantiate (Resources.Load<GameObject> ("pf_sprite"));
		eff_sprite [n].transform.SetParent (parent.transform);
		eff_sprite [n].GetComponent<SpriteRenderer> ().sortingOrder = 300;
		eff_sprite [n].GetComponent<SpriteRenderer> ().sprite = start1.sprite_data ("finger");
		eff_sprite [n].transform.localPosition = pos + new Vector3(80, -70, 0f);
		eff_sprite [n].transform.localScale = Vector3.one;
		eff_sprite [n].SetActive (true);

		seq_sprite [n] = DOTween.Sequence ();
		seq_sprite [n].Append (eff_sprite [n].transform.DOLocalMove (pos + new Vector3 (40, -30, 0f), 0.3f)
			.SetEase(Ease.OutCubic));

		seq_sprite [n].AppendCallback (() => {
			circle_tuto (pos, parent);
		});
		seq_sprite [n].AppendInterval (0.8f);

		// -1 means the loop never ends. With DOTween's default restart loop type, the finger jumps
		// back to its starting offset at each cycle.
		seq_sprite [n].SetLoops (-1);
	}



	/// <summary>
	/// Frame-driven expanding ring. Update grows its radius from 10 to the radius argument over 2 s
	/// and frees it after 120 frames, while the colour tween here fades it to clear over 2 s. The
	/// colour is data1.priset_color indexed by the integer value of pri_color.
	/// </summary>
	public void circle(Vector3 pos, GameObject parent, color_name pri_color, float radius) {
		int n = search_sprite_not_using();
		if (n == -1) {
			return;
		}
		eff_datas [n].active = true;
		eff_datas [n].type = eff_type.CIRCLE;
		eff_datas [n].cnt = 0;
		eff_datas [n].end_frame = 120;
		eff_datas [n].prm1 = radius;

		eff_sprite [n] = Instantiate (Resources.Load<GameObject> ("pf_line"));
		eff_sprite [n].transform.SetParent (parent.transform);
		eff_sprite [n].transform.localPosition = pos;
		eff_sprite [n].transform.localScale = Vector3.one;

		LineRenderer line_renderer = eff_sprite [n].GetComponent<LineRenderer> ();
		line_renderer.DOColor (new Color2 (data1.priset_color[(int)pri_color], data1.priset_color[(int)pri_color]), new Color2 (Color.clear, Color.clear), 2f)
			.SetEase (Ease.InCubic);
		line_renderer.sortingOrder = 0;
		// These widths are only initial; the CIRCLE branch overwrites them on its first frame.
		line_renderer.startWidth = 1f;
		line_renderer.endWidth = 1f;
		line_renderer.useWorldSpace = false;
		line_renderer.numCornerVertices = 1;
		line_renderer.loop = true;
		// Update derives its step from this count, so changing it changes the ring's smoothness
		// with no other edits.
		line_renderer.positionCount = 24;
	}



	/// <summary>
	/// Same ring setup as circle, but driven by the CIRCLE_BOUND branch with 18 points and an
	/// elastic radius. The colour is a random preset from index 5 to 8 (the integer Random.Range
	/// excludes 9) at half alpha, fading to clear over 2 s.
	/// </summary>
	public void circle_bound(Vector3 pos, GameObject parent, float radius) {
		int n = search_sprite_not_using();
		if (n == -1) {
			return;
		}
		eff_datas [n].active = true;
		eff_datas [n].type = eff_type.CIRCLE_BOUND;
		eff_datas [n].cnt = 0;
		eff_datas [n].end_frame = 120;
		eff_datas [n].prm1 = radius;

		eff_sprite [n] = Instantiate (Resources.Load<GameObject> ("pf_line"));
		eff_sprite [n].transform.SetParent (parent.transform);
		eff_sprite [n].transform.localPosition = pos;
		eff_sprite [n].transform.localScale = Vector3.one;

		Color c = data1.priset_color [Random.Range (5, 9)];
		LineRenderer line_renderer = eff_sprite [n].GetComponent<LineRenderer> ();
		Color2 col_0 = new Color2 (c, c);
		col_0.ca.a = 0.5f;
		col_0.cb.a = 0.5f;
		line_renderer.DOColor (col_0, new Color2 (Color.clear, Color.clear), 2f)
			.SetEase (Ease.InCubic);
		line_renderer.sortingOrder = 0;
		line_renderer.startWidth = 1f;
		line_renderer.endWidth = 1f;
		line_renderer.useWorldSpace = false;
		line_renderer.numCornerVertices = 1;
		line_renderer.loop = true;
		line_renderer.positionCount = 18;
	}



	/// <summary>
	/// Ring at sorting order 3 whose radius Update fixes at 16 to 80, so it takes no radius
	/// argument. It starts at half alpha in the given preset colour and fades with InSine over 2 s.
	/// </summary>
	public void circle_appear(Vector3 pos, GameObject parent, color_name pri_color) {
		int n = search_sprite_not_using();
		if (n == -1) {
			return;
		}
		eff_datas [n].active = true;
		eff_datas [n].type = eff_type.CIRCLE_APPEAR;
		eff_datas [n].cnt = 0;
		eff_datas [n].end_frame = 120;

		eff_sprite [n] = Instantiate (Resources.Load<GameObject> ("pf_line"));
		eff_sprite [n].transform.SetParent (parent.transform);
		eff_sprite [n].transform.localPosition = pos;
		eff_sprite [n].transform.localScale = Vector3.one;

		LineRenderer line_renderer = eff_sprite [n].GetComponent<LineRenderer> ();
		Color2 col_0 = new Color2 (data1.priset_color[(int)pri_color], data1.priset_color[(int)pri_color]);
		col_0.ca.a = 0.5f;
		col_0.cb.a = 0.5f;
		line_renderer.DOColor (col_0, new Color2 (Color.clear, Color.clear), 2f)
			.SetEase (Ease.InSine);
		line_renderer.sortingOrder = 3;
		line_renderer.startWidth = 1f;
		line_renderer.endWidth = 1f;
		line_renderer.useWorldSpace = false;
		line_renderer.numCornerVertices = 1;
		line_renderer.loop = true;
		line_renderer.positionCount = 24;
	}



	/// <summary>
	/// White half-alpha ring spawned by finger on each cycle. Its 0.5 s colour fade is shorter than
	/// the 1.1 s finger loop, and it has no corner vertices.
	/// </summary>
	public void circle_tuto(Vector3 pos, GameObject parent) {
		int n = search_sprite_not_using();
		if (n == -1) {
			return;
		}
		eff_datas [n].active = true;
		eff_datas [n].type = eff_type.CIRCLE_TUTO;
		eff_datas [n].cnt = 0;
		eff_datas [n].end_frame = 40;

		eff_sprite [n] = Instantiate (Resources.Load<GameObject> ("pf_line"));
		eff_sprite [n].transform.SetParent (parent.transform);
		eff_sprite [n].transform.localPosition = pos;
		eff_sprite [n].transform.localScale = Vector3.one;

		Color c = Color.white;
		LineRenderer line_renderer = eff_sprite [n].GetComponent<LineRenderer> ();
		Color2 col_0 = new Color2 (c, c);
		col_0.ca.a = 0.5f;
		col_0.cb.a = 0.5f;
		line_renderer.DOColor (col_0, new Color2 (Color.clear, Color.clear), 0.5f)
			.SetEase (Ease.InSine);
		line_renderer.sortingOrder = 3;
		line_renderer.startWidth = 1f;
		line_renderer.endWidth = 1f;
		line_renderer.useWorldSpace = false;
		line_renderer.numCornerVertices = 0;
		line_renderer.loop = true;
		line_renderer.positionCount = 24;
	}



	/// <summary>
	/// Borrows a slot as a timer. Type GROUP keeps Update away, and the slot creates no object of
	/// its own. Its sequence spawns four circles 0.2 s apart with target radii 100, 80, 60 and 40,
	/// each in its own slot, and then frees the timer slot.
	/// </summary>
	public void group_circle_ripple(Vector3 pos, GameObject parent, color_name pri_color) {
		int n = search_sprite_not_using();
		if (n == -1) {
			return;
		}
		eff_datas [n].active = true;
		eff_datas [n].type = eff_type.GROUP;
		eff_datas [n].end_frame = 90;

		seq_sprite [n] = DOTween.Sequence ();

		seq_sprite [n].AppendCallback (() => {
			circle (pos, parent, pri_color, 100f);
		});
		seq_sprite [n].AppendInterval (0.2f);

		seq_sprite [n].AppendCallback (() => {
			circle (pos, parent, pri_color, 80f);
		});
		seq_sprite [n].AppendInterval (0.2f);

		seq_sprite [n].AppendCallback (() => {
			circle (pos, parent, pri_color, 60f);
		});
		seq_sprite [n].AppendInterval (0.2f);

		seq_sprite [n].AppendCallback (() => {
			circle (pos, parent, pri_color, 40f);
		});
		seq_sprite [n].AppendInterval (0.2f);

		// This clears the timer slot only; the circles already spawned run on independently.
		seq_sprite [n].AppendCallback (() => {
			effect_reset (n);
		});
	}



	/// <summary>
	/// Timer slot like group_circle_ripple. It spawns eight circle_bound rings 0.1 s apart: the
	/// first centred on pos with radius 24, the rest scattered by random offsets that widen from
	/// ±30 to ±90 per axis while the radius shrinks to 12. Each offset is drawn when its callback
	/// runs, not when the sequence is built.
	/// </summary>
	public void group_circle_random(Vector3 pos, GameObject parent) {
		int n = search_sprite_not_using();
		if (n == -1) {
			return;
		}
		eff_datas [n].active = true;
		eff_datas [n].type = eff_type.GROUP;
		eff_datas [n].end_frame = 90;

		seq_sprite [n] = DOTween.Sequence ();

		seq_sprite [n].AppendCallback (() => {
			circle_bound (pos, parent, 24f);
		});
		seq_sprite [n].AppendInterval (0.1f);

		seq_sprite [n].AppendCallback (() => {
			circle_bound (pos + new Vector3(Random.Range(-30f, 30f), Random.Range(-30f, 30f), 0f), parent, 20f);
		});
		seq_sprite [n].AppendInterval (0.1f);

		seq_sprite [n].AppendCallback (() => {
			circle_bound (pos + new Vector3(Random.Range(-60f, 60f), Random.Range(-60f, 60f), 0f), parent, 16f);
		});
		seq_sprite [n].AppendInterval (0.1f);

		seq_sprite [n].AppendCallback (() => {
			circle_bound (pos + new Vector3(Random.Range(-90f, 90f), Random.Range(-90f, 90f), 0f), parent, 16f);
		});
		seq_sprite [n].AppendInterval (0.1f);

		seq_sprite [n].AppendCallback (() => {
			circle_bound (pos + new Vector3(Random.Range(-90f, 90f), Random.Range(-90f, 90f), 0f), parent, 12f);
		});
		seq_sprite [n].AppendInterval (0.1f);

		seq_sprite [n].AppendCallback (() => {
			circle_bound (pos + new Vector3(Random.Range(-90f, 90f), Random.Range(-90f, 90f), 0f), parent, 12f);
		});
		seq_sprite [n].AppendInterval (0.1f);

		seq_sprite [n].AppendCallback (() => {
			circle_bound (pos + new Vector3(Random.Range(-90f, 90f), Random.Range(-90f, 90f), 0f), parent, 12f);
		});
		seq_sprite [n].AppendInterval (0.1f);

		seq_sprite [n].AppendCallback (() => {
			circle_bound (pos + new Vector3(Random.Range(-90f, 90f), Random.Range(-90f, 90f), 0f), parent, 12f);
		});
		seq_sprite [n].AppendInterval (0.1f);

		seq_sprite [n].AppendCallback (() => {
			effect_reset (n);
		});
	}



	/// <summary>
	/// Starts three concentric waves at once, with base radii 20, 40 and 60 in the red, yellow and
	/// blue presets; any that find the pool full are skipped.
	/// </summary>
	public void group_circle_wave(Vector3 pos, GameObject parent) {
		circle_wave (pos, parent, color_name.EFF_RED, 20f);
		circle_wave (pos, parent, color_name.EFF_YELLOW, 40f);
		circle_wave (pos, parent, color_name.EFF_BLUE, 60f);
	}
	
	

	/// <summary>
	/// Twenty independent chips, each claiming its own slot.
	/// </summary>
	public void group_geo_diffusion(Vector3 pos, GameObject parent) {
		for (int i = 0; i < 20; i++) {
			geo_diffusion (pos, parent);
		}
	}



	/// <summary>
	/// Ten dots 36 degrees apart, covering 0 to 324 degrees, at sorting order 0.
	/// </summary>
	public void group_dot_diffusion(Vector3 pos, GameObject parent, color_name pri_color) {
		for (int i = 0; i < 10; i++) {
			dot_diffusion (pos, parent, pri_color, i * 36f, 0);
		}
	}



	/// <summary>
	/// Menu variant: the same ten directions, parented to root at sorting order 900.
	/// </summary>
	public void group_dot_diffusion_menu(Vector3 pos, color_name pri_color) {
		for (int i = 0; i < 10; i++) {
			dot_diffusion_menu (pos, root, pri_color, i * 36f, 900);
		}
	}



	/// <summary>
	/// Four arcs of shrinking radius, each rotated a further 90 degrees, so their sweeps start at
	/// the four quarter points.
	/// </summary>
	public void group_arc(Vector3 pos, GameObject parent) {
		arc_move (pos, parent, color_name.GREEN, 80f, 0f);
		arc_move (pos, parent, color_name.BALL_RED, 60f, 90f);
		arc_move (pos, parent, color_name.BALL_YELLOW, 40f, 180f);
		arc_move (pos, parent, color_name.BALL_BLUE, 20f, 270f);
	}



	/// <summary>
	/// Open arc of 16 points, width 20, with rounded caps; Update animates its head and tail
	/// angles. The object is rotated by obj_angle about z, so the sweep starts at that angle. The
	/// colour runs from clear at the first (tail) point to the preset at the last (head) point, and
	/// the whole line fades to clear with InExpo over 1.5 s.
	/// </summary>
	public void arc_move(Vector3 pos, GameObject parent, color_name pri_color, float radius, float obj_angle) {
		int n = search_sprite_not_using();
		if (n == -1) {
			return;
		}
		eff_datas [n].active = true;
		eff_datas [n].type = eff_type.ARCMOVE;
		eff_datas [n].cnt = 0;
		eff_datas [n].end_frame = 90;
		eff_datas [n].prm1 = radius;

		eff_sprite [n] = Instantiate (Resources.Load<GameObject> ("pf_line"));
		eff_sprite [n].transform.SetParent (parent.transform);
		eff_sprite [n].transform.localPosition = pos;
		eff_sprite [n].transform.localScale = Vector3.one;
		eff_sprite [n].transform.localRotation = Quaternion.Euler (0, 0, obj_angle);

		LineRenderer line_renderer = eff_sprite [n].GetComponent<LineRenderer> ();
		line_renderer.DOColor (new Color2 (Color.clear, data1.priset_color[(int)pri_color]), new Color2 (Color.clear, Color.clear), 1.5f)
			.SetEase (Ease.InExpo);
		line_renderer.sortingOrder = 0;
		line_renderer.startWidth = 20f;
		line_renderer.endWidth = 20f;
		line_renderer.useWorldSpace = false;
		line_renderer.numCornerVertices = 1;
		line_renderer.numCapVertices = 8;
		line_renderer.loop = false;
		line_renderer.positionCount = 16;
	}



	/// <summary>
	/// Rippled ring of 40 points and width 8, redrawn by the CIRCLEWAVE branch for 120 frames. Its
	/// colour fades from the preset to clear over 2 s with OutQuad.
	/// </summary>
	public void circle_wave(Vector3 pos, GameObject parent, color_name pri_color, float radius) {
		int n = search_sprite_not_using();
		if (n == -1) {
			return;
		}
		eff_datas [n].active = true;
		eff_datas [n].type = eff_type.CIRCLEWAVE;
		eff_datas [n].cnt = 0;
		eff_datas [n].end_frame = 120;
		eff_datas [n].prm1 = radius;

		eff_sprite [n] = Instantiate (Resources.Load<GameObject> ("pf_line"));
		eff_sprite [n].transform.SetParent (parent.transform);
		eff_sprite [n].transform.localPosition = pos;
		eff_sprite [n].transform.localScale = Vector3.one;

		LineRenderer line_renderer = eff_sprite [n].GetComponent<LineRenderer> ();
		line_renderer.DOColor (new Color2 (data1.priset_color[(int)pri_color], data1.priset_color[(int)pri_color]), new Color2 (Color.clear, Color.clear), 2f)
			.SetEase (Ease.OutQuad);
		line_renderer.sortingOrder = 0;
		line_renderer.startWidth = 8f;
		line_renderer.endWidth = 8f;
		line_renderer.useWorldSpace = false;
		line_renderer.numCornerVertices = 2;
		line_renderer.loop = true;
		line_renderer.positionCount = 40;
	}



	/// <summary>
	/// Dot that flies 80 units from pos in the direction given by angle, in degrees
	/// counterclockwise about z, while shrinking from 0.5 to 0.05 over 1 s. A 0.2 s fade after a
	/// 0.8 s delay frees the slot when it completes. Example: angle 90 targets pos + (0, 80, 0).
	/// </summary>
	public void dot_diffusion(Vector3 pos, GameObject parent, color_name pri_color, float angle, int order) {
		int n = search_sprite_not_using();
		if (n == -1) {
			return;
		}
		float distance = 80f;
		Vector3 move = pos + Quaternion.Euler (0f, 0f, angle) * new Vector3 (distance, 0, 0);
		eff_datas [n].active = true;

		eff_sprite [n] = Instantiate (Resources.Load<GameObject> ("pf_sprite"));
		eff_sprite [n].transform.SetParent (parent.transform);
		eff_sprite [n].GetComponent<SpriteRenderer> ().sortingOrder = order;
		eff_sprite [n].GetComponent<SpriteRenderer> ().sprite = start1.sprite_data ("eff_dot");
		eff_sprite [n].GetComponent<SpriteRenderer> ().color = data1.priset_color [(int)pri_color];
		eff_sprite [n].transform.localPosition = pos;
		eff_sprite [n].transform.localScale = 0.5f * Vector3.one;
		eff_sprite [n].transform.localRotation = Quaternion.Euler (0, 0, 0);

		seq_sprite [n] = DOTween.Sequence ();
		seq_sprite [n].Append (eff_sprite [n].transform.DOScale (0.05f * Vector3.one, 1f)
			.SetEase(Ease.Linear));
		seq_sprite [n].Join(eff_sprite [n].transform.DOLocalMove (move, 1f)
			.SetEase(Ease.OutCirc));
		seq_sprite [n].Join(eff_sprite [n].GetComponent<SpriteRenderer>().DOFade(0f, 0.2f)
			.SetDelay(0.8f).OnComplete (() => {
			effect_reset (n);
		}));
	}



	/// <summary>
	/// Smaller menu dot. It starts 56 units out along angle and drifts to 72, shrinking from 0.1 to
	/// 0.01 over 1 s, and a 0.5 s fade after a 0.5 s delay frees the slot.
	/// </summary>
	public void dot_diffusion_menu(Vector3 pos, GameObject parent, color_name pri_color, float angle, int order) {
		int n = search_sprite_not_using();
		if (n == -1) {
			return;
		}
		Vector3 pos1 = pos + Quaternion.Euler (0f, 0f, angle) * new Vector3 (56f, 0, 0);
		Vector3 pos2 = pos + Quaternion.Euler (0f, 0f, angle) * new Vector3 (72f, 0, 0);
		eff_datas [n].active = true;

		eff_sprite [n] = Instantiate (Resources.Load<GameObject> ("pf_sprite"));
		eff_sprite [n].transform.SetParent (parent.transform);
		eff_sprite [n].GetComponent<SpriteRenderer> ().sortingOrder = order;
		eff_sprite [n].GetComponent<SpriteRenderer> ().sprite = start1.sprite_data ("eff_dot");
		eff_sprite [n].GetComponent<SpriteRenderer> ().color = data1.priset_color [(int)pri_color];
		eff_sprite [n].transform.localPosition = pos1;
		eff_sprite [n].transform.localScale = 0.1f * Vector3.one;
		eff_sprite [n].transform.localRotation = Quaternion.Euler (0, 0, 0);

		seq_sprite [n] = DOTween.Sequence ();
		seq_sprite [n].Append (eff_sprite [n].transform.DOScale (0.01f * Vector3.one, 1f)
			.SetEase(Ease.Linear));
		seq_sprite [n].Join(eff_sprite [n].transform.DOLocalMove (pos2, 1f)
			.SetEase(Ease.OutCirc));
		seq_sprite [n].Join(eff_sprite [n].GetComponent<SpriteRenderer>().DOFade(0f, 0.5f)
			.SetDelay(0.5f).OnComplete (() => {
			effect_reset (n);
		}));
	}



	/// <summary>
	/// Random burst piece: direction 0 to 360 degrees, distance 20 to 120, sprite eff_chip1 to
	/// eff_chip5 (the integer Random.Range(1, 6) excludes 6) and preset colour 5 to 8. It moves
	/// outward over 2 s while spinning.
	/// </summary>
	public void geo_diffusion(Vector3 pos, GameObject parent) {
		int n = search_sprite_not_using();
		if (n == -1) {
			return;
		}
		float angle = Random.Range (0f, 360f);
		float distance = Random.Range (20f, 120f);
		Vector3 move = pos + Quaternion.Euler (0f, 0f, angle) * new Vector3 (distance, 0, 0);
		eff_datas [n].active = true;

		eff_sprite [n] = Instantiate (Resources.Load<GameObject> ("pf_sprite"));
		eff_sprite [n].transform.SetParent (parent.transform);
		eff_sprite [n].GetComponent<SpriteRenderer> ().sortingOrder = 0;
		string pic_name = string.Format ("eff_chip{0}", Random.Range (1, 6));
		eff_sprite [n].GetComponent<SpriteRenderer> ().sprite = start1.sprite_data (pic_name);
		eff_sprite [n].GetComponent<SpriteRenderer> ().color = data1.priset_color [Random.Range (5, 9)];
		eff_sprite [n].transform.localPosition = pos;
		eff_sprite [n].transform.localScale = 0.5f * Vector3.one;
		eff_sprite [n].transform.localRotation = Quaternion.Euler (0, 0, 0);

		seq_sprite [n] = DOTween.Sequence ();
		seq_sprite [n].Append (eff_sprite [n].transform.DOLocalMove (move, 2f)
			.SetEase(Ease.OutCirc));
		// FastBeyond360 lets the z rotation run past 360, so a target of 1200 spins more than
		// three full turns rather than settling on 120 degrees.
		seq_sprite [n].Join(eff_sprite [n].transform.DORotate (new Vector3 (0f, 0f, Random.Range(180f, 1200f)), 2f, RotateMode.FastBeyond360)); 
		// The final fade carries the release callback.
		seq_sprite [n].Join(eff_sprite [n].GetComponent<SpriteRenderer>().DOFade(0f, 0.4f)
			.SetDelay(1.6f).OnComplete (() => {
			effect_reset (n);
		}));
	}
	
	

	/// <summary>
	/// Item sprite at scale 1.2 that eases 60 units down in local y over 2.5 s. It fades over 1.5 s
	/// after a 1 s delay, and the fade's completion frees the slot.
	/// </summary>
	public void treasure_up(Vector3 pos, GameObject parent) {
		int n = search_sprite_not_using();
		if (n == -1) {
			return;
		}
		eff_datas [n].active = true;

		eff_sprite [n] = Instantiate (Resources.Load<GameObject> ("pf_sprite"));
		eff_sprite [n].transform.SetParent (parent.transform);
		eff_sprite [n].GetComponent<SpriteRenderer> ().sortingOrder = 100;
		eff_sprite [n].GetComponent<SpriteRenderer> ().sprite = start1.sprite_data ("item1");
		eff_sprite [n].GetComponent<SpriteRenderer> ().color = Color.white;
		eff_sprite [n].transform.localPosition = pos;
		eff_sprite [n].transform.localScale = 1.2f * Vector3.one;

		seq_sprite [n] = DOTween.Sequence ();
		seq_sprite [n].Append (eff_sprite [n].transform.DOLocalMove (pos + new Vector3 (0, -60, 0f), 2.5f)
			.SetEase(Ease.OutCirc));
		seq_sprite [n].Join(eff_sprite [n].GetComponent<SpriteRenderer>().DOFade(0f, 1.5f)
			.SetDelay(1f).OnComplete (() => {
			effect_reset (n);
		}));
	}



	/// <summary>
	/// The eff_bag_break prefab needs at least two children, since child index 1 is tilted to 40
	/// degrees over 0.3 s. The whole object rises 120 units with InCubic over 1 s, and that move,
	/// not the tilt, frees the slot.
	/// </summary>
	public void bag_break(Vector3 pos, GameObject parent) {
		int n = search_sprite_not_using();
		if (n == -1) {
			return;
		}
		eff_datas [n].active = true;

		eff_sprite [n] = Instantiate (Resources.Load<GameObject>("eff_bag_break"));
		eff_sprite [n].transform.SetParent (parent.transform);
		eff_sprite [n].transform.localPosition = pos;

		seq_sprite [n] = DOTween.Sequence ();
		seq_sprite [n].Append (eff_sprite [n].transform.DOLocalMove (pos + new Vector3 (0, 120, 0f), 1f)
			.SetEase(Ease.InCubic)
			.OnComplete(() => {
			effect_reset(n);
		}));
		seq_sprite [n].Join (eff_sprite [n].transform.GetChild(1).gameObject.transform.DORotate (new Vector3(0f, 0f, 40f), 0.3f)
			.SetEase(Ease.OutCirc));
	}



	/// <summary>
	/// Seventeen shards in rings. The centre and four diagonals use scale 1.5, four axis shards sit
	/// 80 out at scale 1, and eight outer shards use scale 0.5. Delays rise ring by ring (0, 10–16,
	/// 20–26, 30–44 frames), so the shards appear from the centre outward.
	/// </summary>
	public void group_glass_diffusion(Vector3 pos, GameObject parent) {
		glass_diffusion (pos, parent, 1.5f, 0);
		glass_diffusion (pos + new Vector3 (48f, 48f, 0f), parent, 1.5f, 10);
		glass_diffusion (pos + new Vector3 (-48f, -48f, 0f), parent, 1.5f, 12);
		glass_diffusion (pos + new Vector3 (48f, -48f, 0f), parent, 1.5f, 14);
		glass_diffusion (pos + new Vector3 (-48f, 48f, 0f), parent, 1.5f, 16);
		glass_diffusion (pos + 80f * Vector3.right, parent, 1f, 20);
		glass_diffusion (pos + 80f * Vector3.left, parent, 1f, 22);
		glass_diffusion (pos + 80f * Vector3.up, parent, 1f, 24);
		glass_diffusion (pos + 80f * Vector3.down, parent, 1f, 26);
		glass_diffusion (pos + new Vector3 (96f, 36f, 0f), parent, 0.5f, 30);
		glass_diffusion (pos + new Vector3 (96f, -36f, 0f), parent, 0.5f, 32);
		glass_diffusion (pos + new Vector3 (-96f, 36f, 0f), parent, 0.5f, 34);
		glass_diffusion (pos + new Vector3 (-96f, -36f, 0f), parent, 0.5f, 36);
		glass_diffusion (pos + new Vector3 (36f, 96f, 0f), parent, 0.5f, 38);
		glass_diffusion (pos + new Vector3 (-36f, 96f, 0f), parent, 0.5f, 40);
		glass_diffusion (pos + new Vector3 (36f, -96f, 0f), parent, 0.5f, 42);
		glass_diffusion (pos + new Vector3 (-36f, -96f, 0f), parent, 0.5f, 44);
	}



	/// <summary>
	/// delay is in frames and sets both prm1 (when the shard appears) and end_frame (120 + delay),
	/// so each shard lasts 121 + delay frames from spawn. sc is the uniform scale, and the white
	/// colour set here is replaced by the GLASS branch on the first Update.
	/// </summary>
	public void glass_diffusion(Vector3 pos, GameObject parent, float sc, int delay) {
		int n = search_sprite_not_using();
		if (n == -1) {
			return;
		}
		eff_datas [n].active = true;
		eff_datas [n].type = eff_type.GLASS;
		eff_datas [n].cnt = 0;
		eff_datas [n].end_frame = 120 + delay;
		eff_datas [n].prm1 = delay;

		eff_sprite [n] = Instantiate (Resources.Load<GameObject> ("pf_sprite"));
		eff_sprite [n].transform.SetParent (parent.transform);
		eff_sprite [n].GetComponent<SpriteRenderer> ().sortingOrder = 0;
		eff_sprite [n].GetComponent<SpriteRenderer> ().sprite = start1.sprite_data ("eff_glass");
		eff_sprite [n].GetComponent<SpriteRenderer> ().color = Color.white;
		eff_sprite [n].transform.localPosition = pos;
		eff_sprite [n].transform.localScale = sc * Vector3.one;
	}



	/// <summary>
	/// Confetti piece: random preset colour 2 to 7, launch angle -45 to 225 degrees and length 60
	/// to 160. It jumps once with height 120 over 3 s, tumbling on all three axes and fading out,
	/// and the jump's completion frees the slot.
	/// </summary>
	public void paper(Vector3 pos1, GameObject parent) {
		int n = search_sprite_not_using();
		if (n == -1) {
			return;
		}
		eff_datas [n].active = true;

		eff_sprite [n] = Instantiate (Resources.Load<GameObject> ("pf_sprite"));
		eff_sprite [n].transform.SetParent (parent.transform);
		eff_sprite [n].GetComponent<SpriteRenderer> ().sortingOrder = 4;
		eff_sprite [n].GetComponent<SpriteRenderer> ().sprite = start1.sprite_data ("eff_paper");
		eff_sprite [n].transform.localPosition = pos1;
		eff_sprite [n].transform.localScale = 0.5f * Vector3.one;

		int i = Random.Range (2, 8);
		eff_sprite [n].GetComponent<SpriteRenderer> ().color = data1.priset_color [i];
		float angle = Random.Range (-45f, 225f) * Mathf.PI / 180f;
		float len = Random.Range (60f, 160f);
		// The landing point stretches x by 1.2 and squashes y by 0.8. Angle 0 with length 100
		// lands at pos1 + (120, 0, 0); angle 90 degrees lands at about pos1 + (0, 80, 0).
		Vector3 pos2 = pos1 + new Vector3 (1.2f * len * Mathf.Cos (angle), 0.8f * len * Mathf.Sin (angle), 0f);

		seq_sprite [n] = DOTween.Sequence ();
		seq_sprite [n].Append (eff_sprite [n].transform.DOLocalJump (pos2, 120, 1, 3f)
			.SetEase(Ease.OutCubic)
			.OnComplete (() => {
				effect_reset (n);
			}));
		seq_sprite [n].Join(
			eff_sprite [n].transform.DORotate (new Vector3 (Random.Range(100f, 1000f), Random.Range(100f, 1000f), Random.Range(100f, 1000f)), 3f, RotateMode.FastBeyond360)); 
		seq_sprite [n].Join(eff_sprite [n].GetComponent<SpriteRenderer>().DOFade(0f, 3f)
			.SetEase(Ease.InCubic));
	}
	
	

	/// <summary>
	/// Two-slot effect. A frame sprite under root pops to scale 1.2 and is released after 1.8 s. A
	/// marker sprite parented under it spins 600 degrees over the same 1.8 s and then releases its
	/// own slot. Slot n is claimed before the second search, so n2 differs from n; if no second
	/// slot is free, the frame shows alone.
	/// </summary>
	public void ball_out(Vector3 pos, float angle, string pf_name) {
		int n = search_sprite_not_using();
		if (n == -1) {
			return;
		}
		eff_datas [n].active = true;

		eff_sprite [n] = Instantiate (Resources.Load<GameObject> ("pf_sprite"));
		eff_sprite [n].transform.SetParent (root.transform);
		eff_sprite [n].GetComponent<SpriteRenderer> ().sortingOrder = 90;
		eff_sprite [n].GetComponent<SpriteRenderer> ().sprite = start1.sprite_data ("over_frame");
		eff_sprite [n].transform.localScale = 1f * Vector3.one;
		// The slot index is used as z, so frames in different slots get different depths.
		eff_sprite [n].transform.localPosition = pos + new Vector3(0f, 0f, n);
		eff_sprite [n].transform.localRotation = Quaternion.Euler (0, 0, angle);

		seq_sprite [n] = DOTween.Sequence ();
		seq_sprite [n].Append (eff_sprite [n].transform.DOScale (1.2f * Vector3.one, 0.3f)
			.SetEase(Ease.OutElastic));
		seq_sprite [n].AppendInterval (1.5f);
		seq_sprite [n].AppendCallback (() => {
			effect_reset (n);
		});

		int n2 = search_sprite_not_using();
		if (n2 == -1) {
			return;
		}
		eff_datas [n2].active = true;

		eff_sprite [n2] = Instantiate (Resources.Load<GameObject> ("pf_sprite"));
		eff_sprite [n2].transform.SetParent (eff_sprite [n].transform);
		eff_sprite [n2].GetComponent<SpriteRenderer> ().sortingOrder = 90;

		// Only these three prefab names choose a marker sprite; any other name leaves the sprite
		// as it was instantiated.
		if (pf_name == "pf_ball_yellow") {
			eff_sprite [n2].GetComponent<SpriteRenderer> ().sprite = start1.sprite_data ("over_y");
		}
		if (pf_name == "pf_ball_blue") {
			eff_sprite [n2].GetComponent<SpriteRenderer> ().sprite = start1.sprite_data ("over_b");
		}
		if (pf_name == "pf_ball_red") {
			eff_sprite [n2].GetComponent<SpriteRenderer> ().sprite = start1.sprite_data ("over_r");
		}

		// Offset half a unit toward negative z from the frame, and scaled to 0.75 of it.
		eff_sprite [n2].transform.localPosition = new Vector3 (0, 0, -0.5f);
		eff_sprite [n2].transform.localScale = 0.75f * Vector3.one;
		seq_sprite [n2] = DOTween.Sequence ();
		seq_sprite [n2].Append (eff_sprite [n2].transform.DORotate (new Vector3 (0f, 0f, 600f), 1.8f, RotateMode.FastBeyond360)
			.SetEase(Ease.Linear)
			.OnComplete (() => {
			effect_reset (n2);
		}));
	}



	/// <summary>
	/// Score text from pf_result that drops from y 800 to 0 with a bounce over 1 s. Nothing
	/// releases this slot except effect_reset, so it stays until a reset.
	/// </summary>
	public void result(GameObject parent) {
		int n = search_sprite_not_using();
		if (n == -1) {
			return;
		}
		eff_datas [n].active = true;

		eff_sprite [n] = Instantiate (Resources.Load<GameObject> ("pf_result"));
		eff_sprite [n].transform.SetParent (parent.transform);
		eff_sprite [n].transform.localPosition = new Vector3(0, 800, 0f);
		eff_sprite [n].transform.localRotation = Quaternion.Euler (0, 0, 0);
		eff_sprite [n].GetComponent<Text> ().text = string.Format ("{0}", start1.now_score);

		seq_sprite [n] = DOTween.Sequence ();
		seq_sprite [n].Append (eff_sprite [n].transform.DOLocalMoveY (0, 1f)
			.SetEase (Ease.OutBounce));
	}



	/// <summary>
	/// Text chosen by string_localize from three strings, with no tween; like result, its slot
	/// stays claimed until a reset.
	/// </summary>
	public void amazing(GameObject parent) {
		int n = search_sprite_not_using();
		if (n == -1) {
			return;
		}
		eff_datas [n].active = true;

		eff_sprite [n] = Instantiate (Resources.Load<GameObject> ("pf_amazing"));
		eff_sprite [n].transform.SetParent (parent.transform);
		eff_sprite [n].GetComponent<Text> ().text = data1.string_localize ("やったね！", "AMAZING", "我哇");
	}



	/// <summary>
	/// Ribbon for 30, 50 or 100 points, and point 0 spawns nothing. It drops from 100 above
	/// data1.camera_height to 128 below it over 1 s after a 0.5 s delay. It has no release
	/// callback.
	/// </summary>
	public void stage_point(int point, GameObject parent) {
		if (point == 0) {
			return;
		}

		string pic_name = string.Empty;
		if (point == 30) {
			pic_name = "ribbon1";
		}
		if (point == 50) {
			pic_name = "ribbon2";
		}
		if (point == 100) {
			pic_name = "ribbon3";
		}

		int n = search_sprite_not_using();
		if (n == -1) {
			return;
		}
		eff_datas [n].active = true;

		eff_sprite [n] = Instantiate (Resources.Load<GameObject> ("pf_sprite"));
		eff_sprite [n].GetComponent<SpriteRenderer> ().sprite = start1.sprite_data (pic_name);
		eff_sprite [n].transform.SetParent (parent.transform);
		eff_sprite [n].transform.localPosition = new Vector3(-128f, data1.camera_height + 100, 0f);
		eff_sprite [n].transform.localScale = 1f * Vector3.one;
		eff_sprite [n].GetComponent<SpriteRenderer> ().sortingOrder = 290;

		seq_sprite [n] = DOTween.Sequence ();
		seq_sprite [n].Append (eff_sprite [n].transform.DOLocalMoveY (data1.camera_height - 128f, 1f)
			.SetEase (Ease.OutCubic).SetDelay (0.5f));
	}



	/// <summary>
	/// Press feedback on a caller's object: the scale jumps to 1.5 and tweens back to 1 over 0.3 s.
	/// SetEase applies to the sequence returned by Append, so OutBounce shapes the whole sequence.
	/// It is not pooled and destroys nothing.
	/// </summary>
	public void push_button(GameObject img) {
		img.transform.localScale = 1.5f * Vector3.one;

		seq_ui = DOTween.Sequence ();
		seq_ui.Append (img.transform.DOScale (Vector3.one, 0.3f))
			.SetEase (Ease.OutBounce);
	}



	/// <summary>
	/// Localised logo under root at sorting order 500. It is hidden for 0.2 s, then shown and
	/// scaled from 0.4 to 0.8 in 0.2 s, held for 0.6 s and faded over 1 s, after which the slot is
	/// freed.
	/// </summary>
	public void logo() {
		int n = search_sprite_not_using();
		if (n == -1) {
			return;
		}
		eff_datas [n].active = true;

		eff_sprite [n] = Instantiate (Resources.Load<GameObject> ("pf_sprite"));
		eff_sprite [n].transform.SetParent (root.transform);
		eff_sprite [n].GetComponent<SpriteRenderer> ().sortingOrder = 500;
		eff_sprite [n].GetComponent<SpriteRenderer> ().sprite = start1.sprite_data (data1.string_localize("logo_jp", "logo_en", "logo_ch"));
		eff_sprite [n].GetComponent<SpriteRenderer> ().color = Color.white;
		eff_sprite [n].transform.localPosition = Vector3.zero;
		eff_sprite [n].transform.localScale = 0.4f * Vector3.one;
		// Deactivated so that nothing shows during the prepended interval; the callback activates
		// it when the interval ends.
		eff_sprite [n].SetActive (false);

		seq_sprite [n] = DOTween.Sequence ();
		seq_sprite[n].PrependInterval (0.2f);
		seq_sprite[n].AppendCallback (() => {
			eff_sprite [n].SetActive (true);
		});
		seq_sprite [n].Append (eff_sprite [n].transform.DOScale (0.8f * Vector3.one, 0.2f)
			.SetEase (Ease.OutCubic));
		seq_sprite [n].Append (eff_sprite [n].GetComponent<SpriteRenderer> ().DOFade (0f, 1f).SetDelay (0.6f).OnComplete(() => {
			effect_reset (n);
		}));
	}



	/// <summary>
	/// Rippling ring of base radius 120 under root at sorting order 290. Its preset colour 18 is
	/// set directly, with no fade, and the LOGOWAVE branch redraws it for 120 frames and then frees
	/// it.
	/// </summary>
	public void logo_wave() {
		int n = search_sprite_not_using();
		if (n == -1) {
			return;
		}
		eff_datas [n].active = true;
		eff_datas [n].type = eff_type.LOGOWAVE;
		eff_datas [n].cnt = 0;
		eff_datas [n].end_frame = 120;
		eff_datas [n].prm1 = 120f;

		eff_sprite [n] = Instantiate (Resources.Load<GameObject> ("pf_line"));
		eff_sprite [n].transform.SetParent (root.transform);
		eff_sprite [n].transform.localPosition = Vector3.zero;
		eff_sprite [n].transform.localScale = Vector3.one;

		LineRenderer line_renderer = eff_sprite [n].GetComponent<LineRenderer> ();
		line_renderer.startColor = data1.priset_color [18];
		line_renderer.endColor = data1.priset_color [18];
		line_renderer.sortingOrder = 290;
		line_renderer.startWidth = 5f;
		line_renderer.endWidth = 5f;
		line_renderer.useWorldSpace = false;
		line_renderer.numCornerVertices = 4;
		line_renderer.loop = true;
		line_renderer.positionCount = 40;
	}
}
