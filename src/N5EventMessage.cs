/// <summary>
/// Event names; each value equals its name, as LsEventListener calls the handler method of that name.
/// </summary>
public static class N5EventMessage
{
	public const string EVENT_PLAY_SOUND_FX = "EVENT_PLAY_SOUND_FX";
	public const string EVENT_PRINCESS_SKILL = "EVENT_PRINCESS_SKILL";
	public const string EVENT_SPELL_EFFECT = "EVENT_SPELL_EFFECT";
	public const string EVENT_SPELL_END = "EVENT_SPELL_END";
	public const string EVENT_UI_PRINCESS_SPELL = "EVENT_UI_PRINCESS_SPELL";
	public const string EVENT_UI_PRINCESS_ANIMATION = "EVENT_UI_PRINCESS_ANIMATION";
	public const string EVENT_UI_PRINCESS_ENDING = "EVENT_UI_PRINCESS_ENDING";
	public const string EVENT_UI_ENDING_EVENT_ENDED = "EVENT_UI_ENDING_EVENT_ENDED";
	public const string EVENT_UI_KNIGHT_ANIMATION = "EVENT_UI_KNIGHT_ANIMATION";
	public const string EVENT_UI_DIALOG_ACHIEVE_REFRESH = "EVENT_UI_DIALOG_ACHIEVE_REFRESH";
	public const string EVENT_REMOVE_FROM_TILE_BUFFER = "EVENT_REMOVE_FROM_TILE_BUFFER";
}
