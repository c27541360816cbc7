/*
 * Plays sound effects and background music. Start sets the volumes from the saved sound mode, adds
 * twelve pooled effect AudioSources plus one single-sound source and one BGM source, and loads
 * every clip named in se_table. Callers pass se_name values, which are cast straight to indices
 * into se_table and clip_se, so the enum order must match the table. Update counts frames: it runs
 * down the overlap guard used for ball sounds and reapplies volume_music to the BGM source every
 * 20 frames.
 */
using UnityEngine;

/// <summary>
/// Pairs a Resources path with a per-effect volume multiplier.
/// </summary>
public struct se_data
{
    public string file;
    public float vol;

    public se_data(string file, float vol)
    {
        this.file = file;
        this.vol = vol;
    }
}

public class sound_controller : MonoBehaviour
{
    data data1;
    /// <summary>
    /// SEMAX matches the 24 entries in se_table, since Start loads one clip per index; CHMAX is the
    /// size of the effect source pool.
    /// </summary>
    const int SEMAX = 24;
    const int CHMAX = 12;

    se_data[] se_table = {
        new se_data("sound/se00dummy", 1.0f),    // DUMMY
        new se_data("sound/se01btn", 1.0f),    // BTN1
        new se_data("sound/se02btn", 0.3f),    // BTN2
        new se_data("sound/se03btn", 0.5f),    // BTN3
        new se_data("sound/se04open",0.7f),    // OPEN
        new se_data("sound/se05close", 0.7f),    // CLOSE
        new se_data("sound/se06blockon", 0.6f),    // BLOCK_ON
        new se_data("sound/se07blockoff", 0.6f),    // BLOCK_OFF
        new se_data("sound/se08ballhit", 0.5f),    // BALL_HIT1
        new se_data("sound/se09ballhit", 0.3f),    // BALL_HIT2
        new se_data("sound/se10goal", 0.3f),    // GOAL
        new se_data("sound/se11start", 0.5f),    // START
        new se_data("sound/se12dot", 0.5f),   // DOT
        new se_data("sound/se13ballout", 0.3f),
        new se_data("sound/se14alumi", 0.6f),
        new se_data("sound/se15glass", 0.5f),
        new se_data("sound/se16metal", 0.6f),
        new se_data("sound/se17bag", 0.7f),
        new se_data("sound/se18goal", 0.6f),
        new se_data("sound/se19glass", 0.7f),
        new se_data("sound/se20wood", 0.7f),
        new se_data("sound/se21sara", 0.7f),
        new se_data("sound/se22bumper", 0.8f),
        new se_data("sound/se23candy", 1.0f)





    };


    AudioClip[] clip_se = new AudioClip[SEMAX];
    AudioSource[] audios_se = new AudioSource[CHMAX];   // SE用バッファ

    AudioSource audios_one;             //          連続再生しない場合
    AudioSource audios_bgm;             //          BGM用

    int channel_num;

    public float volume_se;
    public float volume_music;

    /// <summary>
    /// Frames left during which PlaySound4ball plays nothing; it is set to 2 after each ball sound.
    /// </summary>
    int ban_overlap_cnt;
    int cnt;

    /// <summary>
    /// ALLON gives effects 1.0 and music 0.6, and NOBGM gives 1.0 and 0. Any other mode keeps both
    /// at 0.
    /// </summary>
    void Start()
    {
        data1 = GameObject.Find("script_controller_start").GetComponent<data>();
        volume_se = 0.0f;
        volume_music = 0.0f;
        if (data1.dr_save1.sound == sound_mode.ALLON)
        {
            volume_se = 1.0f;
            volume_music = 0.6f;
        }

        if (data1.dr_save1.sound == sound_mode.NOBGM)
        {
            volume_se = 1.0f;
            volume_music = 0.0f;
        }


        // The sources are created here, so every play method depends on Start having run.
        for (int i = 0; i < CHMAX; i++) audios_se[i] = gameObject.AddComponent<AudioSource>();
        audios_one = gameObject.AddComponent<AudioSource>();
        audios_bgm = gameObject.AddComponent<AudioSource>();

        for (int i = 0; i < SEMAX; i++) clip_se[i] = Resources.Load(se_table[i].file, typeof(AudioClip)) as AudioClip;

        ban_overlap_cnt = 0;
        cnt = 0;

   }

    void Update()
    {
        if (ban_overlap_cnt > 0) ban_overlap_cnt--;
        cnt++;
        // Music volume changes apply on this 20-frame tick, not immediately.
        if (cnt % 20 == 0)
        {
            audios_bgm.volume = volume_music;
        }
    }

    /// <summary>
    /// Uses one dedicated source, so each call cuts off the sound it was playing.
    /// </summary>
    public void PlaySound_one(se_name n, float pitch = 1.0f)
    {
        audios_one.volume = volume_se * se_table[(int)n].vol;
        audios_one.clip = clip_se[(int)n];      // 再生するサウンドを設定
        audios_one.loop = false;
        audios_one.pitch = pitch;
        audios_one.Play();
    }

    /// <summary>
    /// Skipped inside the two-frame guard or when vol is below 0.1. The volume is volume_se × table
    /// volume × vol: BALL_HIT1 (0.5) at vol 0.8 gives 0.4. It reuses the current pool channel
    /// without advancing channel_num, stopping what that channel was playing, and the pitch is
    /// randomised between 1.0 and 1.1.
    /// </summary>
    public void PlaySound4ball(se_name n, float vol)
    {
        if (ban_overlap_cnt > 0) return;

        if (vol < 0.1f) return;

        audios_se[channel_num].Stop();

        audios_se[channel_num].volume = volume_se * se_table[(int)n].vol * vol;
        audios_se[channel_num].clip = clip_se[(int)n];
        audios_se[channel_num].loop = false;
        audios_se[channel_num].pitch = 1.0f + UnityEngine.Random.Range(0.0f, 0.1f);
        audios_se[channel_num].Play();

        ban_overlap_cnt = 2;
    }

    /// <summary>
    /// Round-robin over the pool: channel_num advances after each play and wraps at 12, so a 13th
    /// overlapping effect reuses channel 0.
    /// </summary>
    public void PlaySound(se_name n, float pitch = 1.0f)
    {
        audios_se[channel_num].volume = volume_se * se_table[(int)n].vol;
        audios_se[channel_num].clip = clip_se[(int)n];
        audios_se[channel_num].loop = false;
        audios_se[channel_num].pitch = pitch;
        audios_se[channel_num].Play();

        channel_num++;
        if (channel_num >= CHMAX) channel_num = 0;
    }

    public bool bgm_is_playing()
    {
        return audios_bgm.isPlaying;
    }

    /// <summary>
    /// Loads the track chosen by bgm_num (0 or any other value) and loops it. UnloadUnusedAssets
    /// then frees clips that are no longer referenced.
    /// </summary>
    public void bgm_play()
    {
        audios_bgm.Stop();
        if (data1.dr_save1.bgm_num == 0)
        {
            audios_bgm.clip = Resources.Load("sound/audiostock_157502", typeof(AudioClip)) as AudioClip;
        }
        else
        {
            audios_bgm.clip = Resources.Load("sound/audiostock_48931", typeof(AudioClip)) as AudioClip;
        }

        audios_bgm.loop = true;
        audios_bgm.volume = volume_music;
        audios_bgm.Play();
        Resources.UnloadUnusedAssets();
    }

    public void bgm_stop()
    {
        audios_bgm.Stop();
        Resources.UnloadUnusedAssets();
    }
}
