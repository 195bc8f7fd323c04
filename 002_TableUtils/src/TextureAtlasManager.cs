/*
 * Keeps one atlas texture and its JSON rectangle table per KIND slot, and applies named images to
 * UI elements. Add fills a slot from the texture "Atlas/"+resName and the table
 * resName+"RectInfo", and Remove empties it. The AtlasRawImage path sets a main UV rect and a
 * second rect taken from the ALPHA slot, so that slot must be loaded too. The Image path builds a
 * Sprite instead. HERO_PIECE requests are redirected to the PORTRAIT slot, and image names are
 * lowercased before lookup, so table keys must be lowercase to match.
 */
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;

public class TextureAtlasManager : Singleton<TextureAtlasManager>
{
    public enum KIND
    {
        PORTRAIT = 0,
        EQUIPMENT,
        PROMOTIONMATERIAL,
        BUFF,
        SKILL,
        HERO_PIECE,
        LOBBY,
        BATTLE,
        ALPHA,
        RANDOMBOX,
        ETC,
        GRADE,
        JUNGLEMAP,

        MAX
    };

    /// <summary>
    /// Both references stay null until Add fills the slot.
    /// </summary>
    struct TextureAtlasData
    {
        public JSONNode _rectInfo;
        public Texture2D _texture;

        public TextureAtlasData(JSONNode rectInfo, Texture2D texture)
        {
            _rectInfo = rectInfo;
            _texture = texture;
        }

        public void Release()
        {
            // Clearing both references makes the slot read as not loaded in GetImage's null check.
            _texture = null;
            _rectInfo = null;
        }
    }

    /// <summary>
    /// One entry per KIND below MAX, indexed by the enum's int value; for example, SKILL is slot 4.
    /// </summary>
    TextureAtlasData[] _textureAtlases = new TextureAtlasData[(int)KIND.MAX];

    public void Remove(KIND kind)
    {
        _textureAtlases[(int)kind].Release();
    }

    /// <summary>
    /// For resName "Skill", loads "Atlas/Skill" and the table "SkillRectInfo". A missing texture
    /// logs and returns, leaving the slot's previous contents unchanged.
    /// </summary>
    public void Add(KIND kind, string resName)
    {
        Texture2D texture = MonoBehaviourSingleton<ResourceManager>.Instance.Get("Atlas/" + resName) as Texture2D;
        if( null == texture )
        {
            Debug.LogError("Faild get resources.->" + resName);
            return;
        }

        string rectInfoResName = resName + "RectInfo";

        _textureAtlases[(int)kind] = new TextureAtlasData(JSONManager.GetSJObject(rectInfoResName), texture);
    }
	
    /// <summary>
    /// Returns null when the slot was never added or was removed.
    /// </summary>
    public Texture2D GetAtlasTexture(KIND kind)
    {
        if (kind == KIND.HERO_PIECE)
            kind = KIND.PORTRAIT;

        return _textureAtlases[(int)kind]._texture;
    }

    public void GetSkillImage(JSONNode skillImageNode, AtlasRawImage image, bool bAlpha = true)
    {
        GetSkillImage(skillImageNode["Atlas"].Value, skillImageNode["ImageName"].Value, image, bAlpha);
    }

    public void GetSkillImage(string atlas, string skillImage, AtlasRawImage image, bool bAlpha = true)
    {
        // Only the names "skill", "portrait" and "buff" are handled; any other atlas name leaves
        // the image unchanged.
        switch (atlas)
        {
            case "skill":
                GetImage(KIND.SKILL, skillImage, image, bAlpha);
                break;

            case "portrait":
                GetImage(KIND.PORTRAIT, skillImage, image, bAlpha);
                break;

            case "buff":
                GetImage(KIND.BUFF, skillImage, image, bAlpha);
                break;
        }
    }

    public void GetImage(KIND kind, string imageName, AtlasRawImage image, bool bAlpha = true)
    {
        imageName = imageName.ToLower();
        if (kind == KIND.HERO_PIECE)
            kind = KIND.PORTRAIT;

        int index = (int)kind;
        
        // A missing table or key logs an error and returns without touching the image.
        if( null == _textureAtlases[index]._rectInfo )
        {
            Debug.LogError(string.Format("rectInfo of Atlas '{0}' is not loaded : ", kind));
            return;
        }

        if (!_textureAtlases[index]._rectInfo.ContainsKey(imageName))
        {
            Debug.LogError(string.Format("Failed to find the texture atlas key '{0}' in {1}", imageName, kind));
            return;
        }
        JSONNode jsonInfo = _textureAtlases[index]._rectInfo[imageName];
        
        image.texture = _textureAtlases[index]._texture;
        // The table's x, y, width and height are used directly as a UV rect, so they are fractions
        // of the texture.
        image.uvRect = new Rect(jsonInfo["x"].AsFloat, jsonInfo["y"].AsFloat, jsonInfo["width"].AsFloat, jsonInfo["height"].AsFloat);

        JSONNode alphaJsonInfo = null;

        // The alpha rect comes from the entry's "alpha" name when present and bAlpha is true;
        // otherwise the "square" entry is used.
        if (jsonInfo.ContainsKey("alpha") && bAlpha)
            alphaJsonInfo = _textureAtlases[(int)KIND.ALPHA]._rectInfo[jsonInfo["alpha"].Value];
        else
            alphaJsonInfo = _textureAtlases[(int)KIND.ALPHA]._rectInfo["square"];

        image.uvRect2 = new Rect(alphaJsonInfo["x"].AsFloat, alphaJsonInfo["y"].AsFloat, alphaJsonInfo["width"].AsFloat, alphaJsonInfo["height"].AsFloat);
    }

    public void GetImage(KIND kind, string imageName, UnityEngine.UI.Image image)
    {
        GetImage(kind, imageName, image, Vector4.zero);
    }

    public void GetImage(KIND kind, string imageName, UnityEngine.UI.Image image, Vector4 border)
    {
        imageName = imageName.ToLower();
        if (kind == KIND.HERO_PIECE)
            kind = KIND.PORTRAIT;

        int index = (int)kind;

        // Unlike the AtlasRawImage path, a missing key returns without logging.
        if (!_textureAtlases[index]._rectInfo.ContainsKey(imageName))
            return;

        JSONNode jsonInfo = _textureAtlases[index]._rectInfo[imageName];

        Sprite s = new Sprite();
        // Scales the stored fractions to pixels; for example, x 0.25 on a 1024-wide texture gives
        // 256. The pivot is centred, the sprite uses 100 pixels per unit, and the border is
        // applied for sliced drawing.
        s = Sprite.Create( _textureAtlases[index]._texture,
            new Rect(
                _textureAtlases[index]._texture.width * jsonInfo["x"].AsFloat,
                _textureAtlases[index]._texture.height * jsonInfo["y"].AsFloat,
                _textureAtlases[index]._texture.width * jsonInfo["width"].AsFloat,
                _textureAtlases[index]._texture.height * jsonInfo["height"].AsFloat),
            new Vector2(0.5f, 0.5f), 100, 1, SpriteMeshType.Tight, border);

        // The sprite is named after the lowercased image name.
        s.name = imageName;
        image.sprite = s;
    }
}
