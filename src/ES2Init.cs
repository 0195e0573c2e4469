/*
 * Fills the Easy Save 2 type table with a handler for each supported Unity, system and project
 * type, then marks ES2 as initialised. The component runs Init from Awake, in edit mode as well as
 * in play mode, and then destroys its own GameObject in Start. Because Init is public and static,
 * it can also be called without the component.
 */
using UnityEngine;
using torrelio.ui.mazemilitia;

/// <summary>
/// Lets Awake and Start run in the editor outside play mode, so the table is filled there too.
/// </summary>
[ExecuteInEditMode]
public class ES2Init : MonoBehaviour {

    public void Awake()
    {
        Init();
    }

    public void Start()
    {
        // Unity refuses Destroy in edit mode, so the editor uses DestroyImmediate.
        // Application.isEditor is also true in play mode inside the editor, so that path is taken
        // there as well.
        if (Application.isEditor)
        {
            DestroyImmediate(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public static void Init()
    {
        // A new dictionary replaces any table that already exists, so entries registered before
        // Init are discarded; calling Init again rebuilds the same set.
        ES2TypeManager.types = new System.Collections.Generic.Dictionary<System.Type, ES2Type>();
        ES2TypeManager.types[typeof(UnityEngine.Vector2)] = new ES2_Vector2();
        ES2TypeManager.types[typeof(UnityEngine.Vector3)] = new ES2_Vector3();
        ES2TypeManager.types[typeof(UnityEngine.Vector4)] = new ES2_Vector4();
        ES2TypeManager.types[typeof(UnityEngine.Texture2D)] = new ES2_Texture2D();
        ES2TypeManager.types[typeof(UnityEngine.Quaternion)] = new ES2_Quaternion();
        ES2TypeManager.types[typeof(UnityEngine.Mesh)] = new ES2_Mesh();
        ES2TypeManager.types[typeof(UnityEngine.Color)] = new ES2_Color();
        ES2TypeManager.types[typeof(UnityEngine.Color32)] = new ES2_Color32();
        ES2TypeManager.types[typeof(UnityEngine.Material)] = new ES2_Material();
        ES2TypeManager.types[typeof(UnityEngine.Rect)] = new ES2_Rect();
        ES2TypeManager.types[typeof(UnityEngine.Bounds)] = new ES2_Bounds();
        ES2TypeManager.types[typeof(UnityEngine.Transform)] = new ES2_Transform();
        ES2TypeManager.types[typeof(UnityEngine.BoxCollider)] = new ES2_BoxCollider();
        ES2TypeManager.types[typeof(UnityEngine.CapsuleCollider)] = new ES2_CapsuleCollider();
        ES2TypeManager.types[typeof(UnityEngine.SphereCollider)] = new ES2_SphereCollider();
        ES2TypeManager.types[typeof(UnityEngine.MeshCollider)] = new ES2_MeshCollider();
        ES2TypeManager.types[typeof(bool)] = new ES2_bool();
        ES2TypeManager.types[typeof(byte)] = new ES2_byte();
        ES2TypeManager.types[typeof(char)] = new ES2_char();
        ES2TypeManager.types[typeof(decimal)] = new ES2_decimal();
        ES2TypeManager.types[typeof(double)] = new ES2_double();
        ES2TypeManager.types[typeof(float)] = new ES2_float();
        ES2TypeManager.types[typeof(int)] = new ES2_int();
        ES2TypeManager.types[typeof(long)] = new ES2_long();
        ES2TypeManager.types[typeof(short)] = new ES2_short();
        ES2TypeManager.types[typeof(string)] = new ES2_string();
        ES2TypeManager.types[typeof(uint)] = new ES2_uint();
        ES2TypeManager.types[typeof(ulong)] = new ES2_ulong();
        ES2TypeManager.types[typeof(ushort)] = new ES2_ushort();
        // A single handler is registered under System.Enum itself; no entries for individual enums
        // appear here.
        ES2TypeManager.types[typeof(System.Enum)] = new ES2_Enum();
        ES2TypeManager.types[typeof(UnityEngine.Matrix4x4)] = new ES2_Matrix4x4();
        ES2TypeManager.types[typeof(UnityEngine.BoneWeight)] = new ES2_BoneWeight();
        ES2TypeManager.types[typeof(sbyte)] = new ES2_sbyte();
        ES2TypeManager.types[typeof(UnityEngine.GradientAlphaKey)] = new ES2_GradientAlphaKey();
        ES2TypeManager.types[typeof(UnityEngine.GradientColorKey)] = new ES2_GradientColorKey();
        ES2TypeManager.types[typeof(UnityEngine.Gradient)] = new ES2_Gradient();
        ES2TypeManager.types[typeof(UnityEngine.Sprite)] = new ES2_Sprite();
        ES2TypeManager.types[typeof(ES2AutoSaveManager)] = new ES2_ES2AutoSaveManager();
        ES2TypeManager.types[typeof(System.DateTime)] = new ES2_DateTime();
        // Project-defined types are paired with ES2UserType_ handlers from here on, alongside the
        // built-in ES2_ handlers above.
        ES2TypeManager.types[typeof(CustomDictionaryInt)] = new ES2UserType_CustomDictionaryInt();
        ES2TypeManager.types[typeof(CustomDictionaryString)] = new ES2UserType_CustomDictionaryString();
        ES2TypeManager.types[typeof(DictionaryAlternativeInt)] = new ES2UserType_DictionaryAlternativeInt();
        ES2TypeManager.types[typeof(DictionaryAlternativeString)] = new ES2UserType_DictionaryAlternativeString();
        ES2TypeManager.types[typeof(IntValuedDictionary)] = new ES2UserType_IntValuedDictionary();
        ES2TypeManager.types[typeof(ObservableStringList)] = new ES2UserType_ObservableStringList();
        ES2TypeManager.types[typeof(ObservableStringListForPlayer)] = new ES2UserType_ObservableStringListForPlayer();
        ES2TypeManager.types[typeof(StringValuedDictionary)] = new ES2UserType_StringValuedDictionary();
        ES2TypeManager.types[typeof(torrelio.ui.mazemilitia.GameSettings)] = new ES2UserType_hmsuimazemilitiaGameSettings();
        ES2TypeManager.types[typeof(torrelio.ui.mazemilitia.PlayerProfileData)] = new ES2UserType_hmsuimazemilitiaPlayerProfileData();
        ES2TypeManager.types[typeof(UnityEngine.AudioClip)] = new ES2_AudioClip();
        ES2TypeManager.types[typeof(torrelio.ui.mazemilitia.GameData)] = new ES2UserType_hmsuimazemilitiaGameData();
        // Set only after every registration, so the flag is raised once the table is complete.
        ES2.initialised = true;
    }
}
