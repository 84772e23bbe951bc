/// <summary>
/// Index into N5SoundManager.arrayFx (clips in this order); SOUND_FX_LENGTH is the count.
/// </summary>
public enum SOUND_FX
{
	ATTACK = 0,
	COIN_GET,
	COIN_REWARD,
	GACHA_FAIL,
	GACHA_SUCCESS,
	GET_KNIGHT,
	MOB_DEATH,
	RECALL,
	SPELL_FIRE,
	SPELL_HEAL,
	SPELL_METEO,
	SPELL_START,
	SPELL_TRAP,
	STAGE_CLEAR,
	SOUND_FX_LENGTH
}
