/// <summary>
/// Index into N5SoundManager.arrayBGM; SOUND_BGM_LENGTH is the count.
/// </summary>
public enum SOUND_BGM
{
	BGM_1 = 0,
	SOUND_BGM_LENGTH
}
