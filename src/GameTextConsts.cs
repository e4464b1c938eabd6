/*
 * Holds the game title as display text plus a set of short snake_case identifiers for
 * Facebook-related prompts and buttons.
 */
using UnityEngine;

public static class GameTextConsts
{
    /// <summary>
    /// GAME_NAME is the only field holding display text; the others hold short identifiers.
    /// </summary>
    public static readonly string GAME_NAME = @"Bubble Land";
    public static readonly string FACEBOOK_LOGIN = "fb_login";
    public static readonly string FACEBOOK_INVITE_FRIEND = "fb_invite_friend";
    public static readonly string FACEBOOK_INVITE_FRIEND_POPUP_TITTLE = "play_with_me_title";
    public static readonly string FACEBOOK_INVITE_FRIEND_POPUP_MESSAGE = "play_with_me_msg";
    public static readonly string FACEBOOK_ACCEPT_GIFT = "text_accept";

    public static readonly string FACEBOOK_BUTTON_ACCEPT_GIFT = "btn_accept";
    public static readonly string FACEBOOK_BUTTON_RESEND_GIFT = "btn_sendBack";
    public static readonly string FACEBOOK_BUTTON_CONNECT = "btn_fb_connect";
}
