using UnityEngine;

/// <summary>
/// لطفا از مقایر عددی در این فهرست استفاده نشود چون قبلا مشخص شده است و تغییرب
/// می تواند مشکل زا باشد. در صومرت نیاز صرفا با ارز شیابی این فهرست با فهرس قبلی
/// تغییر را امن نمایید
/// </summary>
public enum AParam : int
{
    /// <summary>
    /// Only flag_type has an explicit value; each later member is one more than the one before.
    /// Inserting or reordering members shifts every later number, so add new parameters after
    /// value_item_name.
    /// </summary>
    flag_type = 0,
    flag_name,
    ui_ux_type,
    ui_ux_group,
    ui_ux_action,
    general_type,
    general_name,
    page_type,
    page_number,
    page_name,
    page_source,
    item_type,
    item_lvl,
    item_name,
    activity_type,
    activity_step,
    activity_name,
    activity_source,
    player_level,
    player_xp,
    player_rank,
    cur_stage,
    max_stage,
    cur_star,
    max_star,
    currency1_inv,
    currency2_inv,
    currency3_inv,
    currency4_inv,
    currency5_inv,
    sku_name,
    price,
    session,
    sink_source,
    currency_name,
    amount,
    event_id,
    is_first,
    revenue,
    detail,
    value_dialog_number,
    value_story_name,
    value_genre,
    value_chapter_number,
    value_ftue,
    value_sink,
    value_source,
    value_day_number,
    value_reward_name,
    value_pack_name,
    value_error,
    value_story_item,
    value_item_name,
}
