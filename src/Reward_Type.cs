using UnityEngine;

// Lista possiveis recompensas
public enum Reward_Type
{
    // Nenhum item
    NONE = -1,

    // Gemas
    GEM = 0,

    // Ouro
    GOLD = 1,

    // Cavaleiros
    KNIGHT = 2
}
