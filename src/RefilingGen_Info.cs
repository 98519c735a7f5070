using UnityEngine;


public class RefilingGen_Info {

    /// <summary>
    /// Direction of a rune on a generated block.
    /// </summary>
    public enum rune_type {
        vertical = 0,
        horizontal = 1
    }

    /// <summary>
    /// Kind of block the refill may spawn; values are fixed integers, so reordering would change
    /// stored settings.
    /// </summary>
    public enum type_reffeling {
        regular_block = 0,
        gnome = 1,
        lava = 2,
        ice = 3,
        bomb = 4,
        tnt = 5
    }

    // Тип блока
    public type_reffeling BlockType;

    // Шанс, что будет заспавнен определенный тип
    public float Probability_of_occurrence;

    // Цвет блока (если body или embryo)
    public color_map Color;

    // Обмотан ли стеклом
    public bool Glass;

    /// <summary>
    /// Whether the spawned block carries grass.
    /// </summary>
    public bool Grass;

    // Замок ли
    public bool Locker;

    // Есть ли руна
    public bool Rune;

    // Тип руны
    public rune_type TypeRune = rune_type.horizontal;

    // Заколодирован ли блок 
    public bool Trapped;

    // Цвет блока в котором он заколедирован
    public color_map TrappedColor;

    // Уоторый уровень разрушения - только для деревянного ящика, может бить 5 или 6 (последний уровень)
    public int DestroyLevel;

    // Множетель, только для обычных блоком, показывают на сколько очков умножать при его уничтожении (от 1 - 3)
    public int Multiplier = 1; 
}
