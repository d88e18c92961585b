namespace ThrowIO
{
    /// <summary>
    /// Each name is its own localization key and the value named in the quest data files.
    /// </summary>
    public enum QuestType
    {
        q_make_n_kills,
        q_kill_in_the_first_n_seconds,
        q_kill_with_n_different_weapons,
        q_reach_level,
        q_make_n_hits,
        q_get_n_bullseye,
        q_kill_by_poison,
        q_be_alive_after_poison,
        q_get_n_doublekills,
        q_get_n_triplekills,
        q_get_n_megakills,
        q_get_n_butchers,
        q_get_n_lives,
        q_make_n_throws,
        q_be_alive_n_seconds,
        q_play_n_games,
        q_collect_n_bottles,
        q_run_n_meters,
        q_earn_coins_in_game
    }
}
