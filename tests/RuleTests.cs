/*
 * Checks rules of the game's shared scripts without playing a stage: map cell lookup in
 * start_controller and edit_mode, data's list of scroll stops, sound_controller's channel use,
 * text chosen by system language, and the stage file format and lookup.
 */
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using Xunit;

public class RuleTests : GameTest
{
    [Fact]
    public void block_pos_finds_the_diamond_cell_in_both_copies()
    {
        frames(1);
        var edit = new GameObject("edit").AddComponent<edit_mode>();
        // Disabled so its frame code does not run and only block_pos is called.
        edit.enabled = false;
        foreach (var (mx, my) in new[] { (0, 0), (4, 10), (5, 7), (-1, 1), (-2, -2) })
        {
            var c = new Vector2(mx * 80, -my * 80);
            // Each cell is a diamond around (mx * 80, -my * 80): 79 along one axis or 39 along
            // both stays in the cell, while 41 along both crosses into a diagonal neighbour, with
            // x to the right raising mx and y downward raising my.
            var cases = new[]
            {
                (c, mx, my), (c + new Vector2(79, 0), mx, my), (c + new Vector2(0, -79), mx, my), (c + new Vector2(39, 39), mx, my),
                (c + new Vector2(41, 41), mx + 1, my - 1), (c + new Vector2(41, -41), mx + 1, my + 1),
                (c + new Vector2(-41, 41), mx - 1, my - 1), (c + new Vector2(-41, -41), mx - 1, my + 1),
            };
            foreach (var (p, ex, ey) in cases)
            {
                Assert.Equal(new Vector2(ex, ey), start1.block_pos(p));
                Assert.Equal(new Vector2(ex, ey), edit.block_pos(p));
            }
        }
    }

    [Fact]
    public void scroll_stops_keep_ten_and_drop_the_highest()
    {
        frames(1);
        data1.reset_scr_stop();
        // reset gives every slot -100000, which top gives while no stop is set.
        Assert.Equal(-100000f, data1.top_scr_stop());
        for (int i = 10; i >= 1; i--) data1.set_scr_stop(i * 10);
        // With ten stops held in falling order, 500 is not stored.
        data1.set_scr_stop(500);
        Assert.Equal(new float[] { 100, 90, 80, 70, 60, 50, 40, 30, 20, 10 }, data1.scr_stop_y);
        Assert.Equal(100f, data1.top_scr_stop());
        // Deleting the top resets slot 0 to -100000 instead of shifting the rest, so top then
        // gives 90 and the next stop, 5, lands in that freed slot.
        data1.del_top_scr_stop();
        Assert.Equal(90f, data1.top_scr_stop());
        Assert.Equal(new float[] { -100000, 90, 80, 70, 60, 50, 40, 30, 20, 10 }, data1.scr_stop_y);
        data1.set_scr_stop(5);
        Assert.Equal(5f, data1.scr_stop_y[0]);
    }

    [Fact]
    public void sounds_rotate_channels_and_ball_hits_are_gated()
    {
        frames(1);
        var se = get<AudioSource[]>(sound1, "audios_se");
        var one = get<AudioSource>(sound1, "audios_one");
        // Twelve plays of BTN1 leave every se channel holding it, and the next play lands on
        // channel 0 at volume 0.3 and pitch 1.5, leaving channel_num at 1 as the next channel.
        for (int i = 0; i < 12; i++) sound1.PlaySound(se_name.BTN1);
        Assert.All(se, s => Assert.Equal("se01btn", s.clip.name));
        sound1.PlaySound(se_name.BTN2, 1.5f);
        Assert.Equal(("se02btn", 0.3f, 1.5f), (se[0].clip.name, se[0].volume, se[0].pitch));
        Assert.Equal("se01btn", se[1].clip.name);
        Assert.Equal(1, get<int>(sound1, "channel_num"));

        // A ball hit of 0.09 plays nothing and one of 0.5 plays on channel 1 at volume 0.25
        // without moving channel_num; the next ball sound is refused one frame later and plays on
        // channel 1 the frame after that.
        sound1.PlaySound4ball(se_name.BALLHIT1, 0.09f);
        Assert.Equal("se01btn", se[1].clip.name);
        sound1.PlaySound4ball(se_name.BALLHIT1, 0.5f);
        Assert.Equal(("se08ballhit", 0.25f), (se[1].clip.name, se[1].volume));
        Assert.Equal(1, get<int>(sound1, "channel_num"));
        frames(1);
        sound1.PlaySound4ball(se_name.HIT_CUP, 1f);
        Assert.Equal("se08ballhit", se[1].clip.name);
        frames(1);
        sound1.PlaySound4ball(se_name.HIT_CUP, 1f);
        Assert.Equal("se09ballhit", se[1].clip.name);

        // PlaySound_one uses its own source, so the se channels and channel_num stay as they were.
        sound1.PlaySound_one(se_name.GOAL0);
        Assert.Equal(("se10goal", 0.3f), (one.clip.name, one.volume));
        Assert.Equal("se09ballhit", se[1].clip.name);
        Assert.Equal(1, get<int>(sound1, "channel_num"));
    }

    [Fact]
    public void string_localize_follows_the_system_language()
    {
        frames(1);
        try
        {
            var got = new[] { SystemLanguage.Japanese, SystemLanguage.ChineseSimplified, SystemLanguage.ChineseTraditional, SystemLanguage.Unknown, SystemLanguage.English }
                .Select(l => { Application.systemLanguage = l; return data1.string_localize("jp", "en", "ch"); });
            // Japanese picks the first string, both Chinese forms the third, and English and
            // Unknown the second; finally restores English for later tests.
            Assert.Equal(new[] { "jp", "ch", "ch", "en", "en" }, got.ToArray());
        }
        finally { Application.systemLanguage = SystemLanguage.English; }
    }

    [Fact]
    public void stage_files_save_row_major_and_exist_from_either_folder()
    {
        frames(1);
        data1.stage_data_load(0);
        // stage_buf is indexed [y, x], so stage 0 has its yellow start at (3, 1) and GOAL1 at (4,
        // 10), the cells the tutorial test finds.
        Assert.Equal((int)obj_type.START_YELLOW, data1.stage_buf[1, 3]);
        Assert.Equal((int)obj_type.GOAL1, data1.stage_buf[10, 4]);
        for (int y = 0; y < data.MAPY_MAX; y++)
            for (int x = 0; x < data.MAPX_MAX; x++) data1.stage_buf[y, x] = y * 1000 + x;
        data1.stage_data_save(100);
        int[] saved;
        using (var f = File.OpenRead(Path.Combine(dir, "dr_st101"))) saved = (int[])new XmlSerializer(typeof(int[])).Deserialize(f);
        // Each cell held y * 1000 + x, and slot 100 is read back from the file dr_st101 as 360
        // ints in row order, 9 to a row.
        Assert.Equal(Enumerable.Range(0, 360).Select(i => i / 9 * 1000 + i % 9), saved);

        // True for slot 100, just written to the save folder, and for 8; false for 101 and 9.
        Assert.True(data1.exist_stage_data(100));
        Assert.False(data1.exist_stage_data(101));
        Assert.True(data1.exist_stage_data(8));
        Assert.False(data1.exist_stage_data(9));
    }
}
