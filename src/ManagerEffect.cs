/*
 * Spawns effect prefabs by name, places them by mapping field coordinates to world coordinates,
 * and tracks them so they can later be stopped or destroyed by name. Setup must supply the
 * GameProcessController before the Position overloads are used, because they read
 * GPC.CurrentLevel.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ManagerEffect
{
    /// <summary>
    /// These apply to every effect placed afterwards: a scale on the world extent and a vertical
    /// shift.
    /// </summary>
    public static float additionalScale = 1f;
    public static float additionalYOffset = 0f;

    private static List<GameObject> effects_active = new List<GameObject>();

    private static GameProcessController GPC = null;

    public static void ShowEffect(string name, Position position)
    {
        // The row is shifted by CurrentLevel so it is relative to the visible window. The
        // PositionF overloads expect coordinates that are already relative.
        position.y -= GPC.CurrentLevel;


        ShowEffect(name, new PositionF(position.x, position.y), false);
    }

    public static void ShowEffect(string name, Position position, bool remove_dublicat)
    {
        position.y -= GPC.CurrentLevel;
        ShowEffect(name, new PositionF(position.x, position.y), remove_dublicat);
    }

    public static void ShowEffect(string name, PositionF position)
    {
        ShowEffect(name, position, false);
    }

    public static void ShowEffect(string name, PositionF position, bool remove_dublicat) // remove_dublicat (bool) - параметр, указывающий предварительно удалить ли все копии эффекта с переданным именем. Если его нет, то удаление делать не будем.
    {
        GameObject eff_prefab = LoadEffect(name);

        if (eff_prefab != null)
        {
            GameObject effect = Object.Instantiate(eff_prefab) as GameObject;

            Vector3 pos = Vector3.zero;

            // Each axis is normalised by the visible size minus one, then spread over
            // -end_x..end_x. With aspect_ratio_diff 1 and scale 1, end_x is 9.5, so column 0 maps
            // to -9.5 and the middle column to 0. The y axis uses the same extent plus the offset,
            // and z is fixed at -10.
            float x = position.x / ((float)(LevelsData.GAME_FIELD_VISIBLE_WIDTH - 1));
            float y = position.y / ((float)(LevelsData.GAME_FIELD_VISIBLE_HEIGHT - 1));

            float aspect_ratio_diff = Data.Instance.aspect_ratio_diff;
            float end_x = 9.5f / aspect_ratio_diff * additionalScale;
            float offsetY = additionalYOffset;

            float start_x = -end_x;

            float x_pos = start_x + (end_x - start_x) * x;

            float start_y = -end_x;
            float end_y = end_x;
            float y_pos = start_y + (end_y - start_y) * y + offsetY;

            pos.x = x_pos;
            pos.y = y_pos;
            pos.z = -10f;

            effect.transform.position = pos;
            effect.name = name;

            // Duplicates are deleted before the new effect is added to the list, so the new effect
            // is never among those destroyed.
            if (remove_dublicat)
            {
                DelDublicat(name);
            }

            effects_active.Add(effect);
        }
    }

    public static void Setup(GameProcessController gpc)
    {
        GPC = gpc;
    }

    /// <summary>
    /// Drops entries whose objects are gone, which Unity's null comparison detects. It returns a
    /// copy, so callers can destroy effects while iterating.
    /// </summary>
    public static GameObject[] GetEffectsActive
    {
        get
        {
            effects_active.RemoveAll(eff => eff == null);
            return effects_active.ToArray();
        }
    }

    public static void DelDublicat(string name)
    {
        foreach (var eff in GetEffectsActive)
        {
            if (eff == null)
                continue;

            if (eff.name == name)
            {
                Object.DestroyObject(eff);
            }
        }
    }

    /// <summary>
    /// Stops emission on every child particle system so existing particles can finish. The object
    /// itself stays in place.
    /// </summary>
    public static void DisableEffect(string name)
    {
        foreach (var eff in GetEffectsActive)
        {
            if (eff == null)
                continue;

            if (eff.name == name)
            {
                ParticleSystem[] particlesSistemList = eff.GetComponentsInChildren<ParticleSystem>();
                foreach (ParticleSystem currentParticleSustem in particlesSistemList)
                {
                    currentParticleSustem.enableEmission = false;
                }
            }
        }
    }

    /// <summary>
    /// Loads from Resources under "Prefabs/gameplay2/Effect/". A missing prefab returns null, and
    /// ShowEffect then does nothing.
    /// </summary>
    static GameObject LoadEffect(string name)
    {
        object prefab = Resources.Load("Prefabs/gameplay2/Effect/" + name);

        if (prefab != null)
            return prefab as GameObject;

        return null;
    }
}

public struct PositionF
{
    public float x;
    public float y;

    public PositionF(float x, float y)
    {
        this.x = x;
        this.y = y;
    }

    /// <summary>
    /// Copies the block's grid coordinates unchanged, with no CurrentLevel shift.
    /// </summary>
    public PositionF(BaseBlock block)
    {
        x = block.Data.X;
        y = block.Data.Y;
    }

    public override string ToString()
    {
        return string.Format("({0}; {1})", x, y);
    }
}

/// <summary>
/// Moves its object up by 30 units per second until life_time runs out, then destroys it. With the
/// default of 1 s it rises about 30 units. The dead flag keeps DestroyObject from being called
/// again in later frames.
/// </summary>
public class RocketEffectHelper : MonoBehaviour
{
    public float life_time = 1f;
    private bool dead = false;
    void Update()
    {
        life_time -= Time.deltaTime;

        if (life_time <= 0.0f && !dead)
        {
            dead = true;
            DestroyObject(this.gameObject);
        }
        else
        {
            Vector3 pos = transform.position;
            pos.y += 30.0f * Time.deltaTime;
            transform.position = pos;
        }
    }
}
