/*
 * Builds one animated character figure and keeps it updated. InitCharacter first disposes any
 * earlier figure. It then instantiates the body prefab for the team's sex, attaches head, hair,
 * gloves and shoes parts, applies textures and the back number, finds the ball and toe bones, and
 * caches animator hashes. WearRandomEquips is a separate static helper that fills an encoded
 * equipment array from the shop catalog. After setup, Update runs each frame to place the shadow,
 * time eye blinks and report animator state changes through the AnimStateIsChanged hook.
 * Visibility, scale and transparency helpers work on the same cached objects, and Dispose releases
 * them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TALDELOR;

/// <summary>
/// Holds every GameObject, renderer and animator hash for one figure. Most methods use m_Animator,
/// m_BodyGameObject or m_BacknumberRanderer without a null check, so they are usable only after
/// InitCharacter succeeds.
/// </summary>
public class CGNCharacter : IDisposable
{

    // Methods
    public CGNCharacter()
    {
        // Spreads the first blink of separately created characters over 0 to 5 seconds; later
        // resets in Update use 0 to 8 seconds.
        this.m_BlinkTimer = UnityEngine.Random.value * 5f;
        return;
    }

    /// <summary>
    /// Releases everything InitCharacter created. InitCharacter calls it first, so re-initialising
    /// releases the previous figure. It also runs on a fresh instance, where m_IK is null and
    /// m_BodyEffects is empty.
    /// </summary>
    public virtual void Dispose()
    {
        this.m_aBodyRenderers = this.m_aHeadRenderers = null;
        this.m_BacknumberRanderer = null;
        this.m_BodySkinRenderer = null;
        this.m_HeadRenderer = null;
        this.m_HairRenderer = null;
        this.m_GlovesRenderer = null;
        this.m_ShoesRenderer = null;
        this.m_BallNode = this.m_GroundBallNode = null;
        this.m_BodyRenderer = null;
        this.m_Animator = null;
        // The dummy targets are destroyed while m_IK is still set. They are root-level GameObjects
        // outside the master hierarchy, so destroying the master does not reach them.
        if (this.m_IK != null)
        {
            this.m_IK.m_RightHandDummyTarget = this.DisposeDummyTarget(this.m_IK.m_RightHandDummyTarget);
            this.m_IK.m_LeftHandDummyTarget = this.DisposeDummyTarget(this.m_IK.m_LeftHandDummyTarget);
        }
        this.m_IK = null;
        this.ClearBodyEffects();
        CLHSUtilFuncs.DestroyGameObject(ref this.m_ShoesGameObject);
        CLHSUtilFuncs.DestroyGameObject(ref this.m_GlovesGameObject);
        CLHSUtilFuncs.DestroyGameObject(ref this.m_HairGameObject);
        CLHSUtilFuncs.DestroyGameObject(ref this.m_HeadGameObject);
        // The body object is not destroyed on its own: it comes from the master prefab's
        // hierarchy, so destroying the master below removes it along with any remaining children.
        this.m_BodyGameObject = null;
        CLHSUtilFuncs.DestroyGameObject(ref this.m_MasterGameObject);
        if (this.m_Shadow != null)
        {
            this.m_Shadow.Dispose();
        }
        this.m_Shadow = null;
        return;
    }

    /// <summary>
    /// Destroys the GameObject behind a dummy IK target and always returns null, so the caller's
    /// assignment clears the field. A local copy is needed because the destroy helper takes its
    /// argument by ref.
    /// </summary>
    private Transform DisposeDummyTarget(Transform transform)
    {
        if (transform == null)
        {
            return null;
        }
        GameObject targetObject = transform.gameObject;
        CLHSUtilFuncs.DestroyGameObject(ref targetObject);
        return null;
    }

    /// <summary>
    /// Stops each registered effect before emptying the list, so no effect keeps running after the
    /// character drops its references.
    /// </summary>
    public void ClearBodyEffects()
    {
        for (int i = 0; i < this.m_BodyEffects.Count; i++)
        {
            this.m_BodyEffects[i].Stop();
        }
        this.m_BodyEffects.Clear();
        return;
    }


    /// <summary>
    /// Fills equipcodes, which needs at least c_NumParts slots, with one encoded item ID and
    /// variation per part. Candidates for slot index part must have m_Part equal to part + 1 and
    /// pass the level, power, agility and sex checks. They must also match tier, except for parts 1
    /// and 2. An empty candidate list falls back to item ID 1 with variation 0.
    /// </summary>
    public static void WearRandomEquips(int[] equipcodes, CGNSaveData.ESex sex, int level, int power, int agility, int tier)
    {
        CGNShopItemManager manager = CGNShopItemManager.s_Singleton.m_Value;
        List<CGNShopItem> list = new List<CGNShopItem>();
        for (int part = 0; part < CGNShopItem.c_NumParts; part++)
        {
            list.Clear();
            for (int index = 0; index < manager.m_ShopItems.Count; index++)
            {
                CGNShopItem candidate = manager.m_ShopItems[index];
                if (candidate == null)
                {
                    continue;
                }
                // Slot indices are zero-based while m_Part is one-based; for example, slot 0 takes
                // items whose m_Part is 1.
                if ((int) candidate.m_Part != (part + 1))
                {
                    continue;
                }
                if (!candidate.IsEquipable(level, power, agility))
                {
                    continue;
                }
                if (!candidate.IsSexEquipable(sex))
                {
                    continue;
                }
                // Parts 1 and 2 accept any tier; every other part must equal the requested tier
                // exactly.
                if (part != 1 && part != 2 && candidate.m_Tier != tier)
                {
                    continue;
                }
                list.Add(candidate);
            }
            if (list.Count == 0)
            {
                equipcodes[part] = CGNShopItem.EncodePartEquip(1, 0);
            }
            else
            {
                // Next has an exclusive upper bound, so each candidate from index 0 to Count - 1
                // has an equal chance of being picked.
                CGNShopItem item = list[s_WearRandom.Next(0, list.Count)];
                int variation = 0;
                if (part == 1)
                {
                    // Only part 1 gets a random variation, in the range 0 to 3, which matches the
                    // four default head textures.
                    variation = s_WearRandom.Next(0, c_NumSkinColors);
                }
                equipcodes[part] = CGNShopItem.EncodePartEquip((short) item.m_ID, (short) variation);
            }
        }
        // Once all slots are filled, the body item in slot 0 can override other parts. If its ID
        // is not 1 and it names a template for another part, that part is reset to ID 1, variation
        // 0. For example, a body item with a non-empty m_aPartTemplateNames[3] forces
        // equipcodes[3] back to the default.
        short itemID;
        short itemVariation;
        CGNShopItem.DecodePartEquip(out itemID, out itemVariation, equipcodes[0]);
        CGNShopItem bodyItem = manager.GetShopItem(itemID);
        if (bodyItem != null && bodyItem.m_ID != 1)
        {
            for (int part = 0; part < CGNShopItem.c_NumParts; part++)
            {
                if (part == 0)
                {
                    continue;
                }
                if (!string.IsNullOrEmpty(bodyItem.m_aPartTemplateNames[part]))
                {
                    equipcodes[part] = CGNShopItem.EncodePartEquip(1, 0);
                }
            }
        }
        return;
    }

    /// <summary>
    /// Instantiates one accessory part under master with zero local position and rotation. Female
    /// characters use the female resource name and fall back to the male one when it is empty. If
    /// both names are empty, the part is absent and both outputs are null. A named prefab that is
    /// missing, or one with no Renderer in its children, throws with errmsg in the message.
    /// </summary>
    private void LoadPart(out GameObject gobj, out Renderer renderer, string mresname, string fresname, Transform master, string errmsg)
    {
        string resname = (this.m_Sex == CGNSaveData.ESex.SEX_FEMALE) ? fresname : mresname;
        if (string.IsNullOrEmpty(resname))
        {
            resname = mresname;
        }
        if (string.IsNullOrEmpty(resname))
        {
            gobj = null;
            renderer = null;
            return;
        }
        GameObject prefab = CLHSUtilFuncs.LoadResource<GameObject>(resname);
        if (prefab == null)
        {
            throw new CLHSThrowCommon(string.Format("{0} mesh {1} not found.", errmsg, resname));
        }
        gobj = UnityEngine.Object.Instantiate(prefab) as GameObject;
        gobj.transform.parent = master;
        gobj.transform.localPosition = Vector3.zero;
        gobj.transform.localRotation = Quaternion.identity;
        renderer = gobj.GetComponentInChildren<Renderer>();
        if (renderer == null)
        {
            throw new CLHSThrowCommon(string.Format("No keeper {0} Renderer", errmsg));
        }
        return;
    }

    /// <summary>
    /// Resets IK weights and animator parameters to a baseline. It depends on InitCharacter having
    /// created m_IK and m_Animator and cached the parameter IDs; before that, m_IK is null and the
    /// IDs are all zero.
    /// </summary>
    public void InitAnimation()
    {
        this.m_IK.m_RightHandWeight = 0f;
        this.m_IK.m_LeftHandWeight = 0f;
        this.m_IK.m_RightFootWeight = 0f;
        this.m_IK.m_LeftFootWeight = 0f;
        this.m_Animator.SetBool(this.m_AnimParamID_Playing, false);
        this.m_Animator.SetBool(this.m_AnimParamID_Jumping, false);
        this.m_Animator.SetBool(this.m_AnimParamID_Moving, false);
        this.m_Animator.SetInteger(this.m_AnimParamID_Sliding, 0);
        this.m_Animator.SetBool(this.m_AnimParamID_Success, false);
        this.m_Animator.SetBool(this.m_AnimParamID_Fail, false);
        this.m_Animator.SetBool(this.m_AnimParamID_GoalDefined, false);
        this.m_Animator.SetBool(this.m_AnimParamID_Grapped, false);
        this.m_Animator.SetBool(this.m_AnimParamID_Standing, false);
        this.m_Animator.SetInteger(this.m_AnimParamID_TotalResult, 0);
        this.m_Animator.SetBool(this.m_AnimParamID_Kick, false);
        this.m_Animator.SetBool(this.m_AnimParamID_IntroDefence, false);
        // The sex parameter is a float: 1 for female, 0 for male.
        this.m_Animator.SetFloat(this.m_AnimParamID_Sex, (this.m_Sex == CGNSaveData.ESex.SEX_FEMALE) ? 1f : 0f);
        this.m_Animator.speed = 1f;
        return;
    }

    /// <summary>
    /// Builds the whole figure from the team's templates, and the order matters. Dispose clears any
    /// earlier figure first. The body must exist before parts are attached to its bones, and
    /// textures are applied only after all renderers are known. Any missing required piece throws
    /// CLHSThrowCommon; objects created before the throw stay referenced and are released by the
    /// next Dispose.
    /// </summary>
    public void InitCharacter(CGNTeam team)
    {
        this.Dispose();
        this.m_Sex = team.m_Sex;
        string filePath = (this.m_Sex == CGNSaveData.ESex.SEX_FEMALE) ? team.m_BodyTemplate.m_BodyFemaleMeshFilename : team.m_BodyTemplate.m_BodyMaleMeshFilename;
        if (string.IsNullOrEmpty(filePath))
        {
            filePath = team.m_BodyTemplate.m_BodyMaleMeshFilename;
        }
        GameObject prefab = CLHSUtilFuncs.LoadResource<GameObject>(filePath);
        if (prefab == null)
        {
            throw new CLHSThrowCommon(string.Format("Body mesh {0} not found.", filePath));
        }
        this.m_MasterGameObject = UnityEngine.Object.Instantiate(prefab) as GameObject;
        this.m_MasterGameObject.name = string.Format("User{0}", team.m_NetworkID);
        this.m_Animator = this.m_MasterGameObject.GetComponentInChildren<Animator>();
        if (this.m_Animator == null)
        {
            throw new CLHSThrowCommon("No keeper Animator");
        }
        this.m_Animator.applyRootMotion = false;
        // AlwaysAnimate keeps the animator updating even when the figure is off screen, so bone
        // nodes such as the ball and toes stay current.
        this.m_Animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
        this.m_BodyGameObject = this.m_Animator.gameObject;
        // The IK component is added at runtime to the animated object. Its dummy hand targets are
        // new root-level objects named after the master, for example "User3 right dummy" for
        // network ID 3.
        this.m_IK = this.m_BodyGameObject.AddComponent<CGNKeeperIK>();
        this.m_IK.m_Body = this.m_BodyGameObject;
        this.m_IK.m_RightHandDummyTarget = new GameObject(this.m_MasterGameObject.name + " right dummy").transform;
        this.m_IK.m_LeftHandDummyTarget = new GameObject(this.m_MasterGameObject.name + " left dummy").transform;
        // Inactive renderers are included. At least two are required because both a back number
        // renderer and a body renderer must be found below.
        this.m_aBodyRenderers = this.m_BodyGameObject.GetComponentsInChildren<Renderer>(true);
        if (this.m_aBodyRenderers == null || this.m_aBodyRenderers.Length < 2)
        {
            throw new CLHSThrowCommon("No keeper Renderer or invalid renderers");
        }
        this.m_BodySkinRenderer = null;
        this.m_BodyRenderer = this.m_BacknumberRanderer = null;
        this.m_LEyeRenderer = this.m_REyeRenderer = null;
        // Renderers are sorted by name into the back number, either skin mesh, and everything
        // else. When several other meshes exist, the last one seen becomes m_BodyRenderer.
        for (int i = 0; i < this.m_aBodyRenderers.Length; i++)
        {
            Renderer renderer = this.m_aBodyRenderers[i];
            if (renderer.name == "backno_00")
            {
                this.m_BacknumberRanderer = renderer;
            }
            else if ((renderer.name == "char01_skin_01") || (renderer.name == "char02_skin_01"))
            {
                this.m_BodySkinRenderer = renderer;
            }
            else
            {
                this.m_BodyRenderer = renderer;
            }
        }
        if (this.m_BodyRenderer == null)
        {
            throw new CLHSThrowCommon("No body Renderer");
        }
        if (this.m_BacknumberRanderer == null)
        {
            throw new CLHSThrowCommon("No backnumber Renderer");
        }
        // Head and hair hang off the head bone. A body without that bone gets no head or hair, and
        // later code checks these fields for null.
        Transform headTransform = CLHSUtilFuncs.FindTransformRecursively(this.m_BodyGameObject.transform, "char02 Head");
        if (headTransform == null)
        {
            this.m_aHeadRenderers = null;
            this.m_HeadGameObject = null;
            this.m_HeadRenderer = null;
            this.m_HairGameObject = null;
            this.m_HairRenderer = null;
        }
        else
        {
            this.LoadPart(out this.m_HeadGameObject, out this.m_HeadRenderer, team.m_HeadTemplate.m_HeadMaleMeshFilename, team.m_HeadTemplate.m_HeadFemaleMeshFilename, headTransform, "Head");
            this.LoadPart(out this.m_HairGameObject, out this.m_HairRenderer, team.m_HairTemplate.m_HairMaleMeshFilename, team.m_HairTemplate.m_HairFemaleMeshFilename, headTransform, "Hair");
            if (this.m_HeadGameObject != null)
            {
                // The eye renderers are found by name so SetupPartTextures can give them the
                // head's texture.
                this.m_aHeadRenderers = this.m_HeadGameObject.GetComponentsInChildren<Renderer>(true);
                if (this.m_aHeadRenderers != null)
                {
                    for (int i = 0; i < this.m_aHeadRenderers.Length; i++)
                    {
                        if (this.m_aHeadRenderers[i].name == "L_eye")
                        {
                            this.m_LEyeRenderer = this.m_aHeadRenderers[i];
                        }
                        else if (this.m_aHeadRenderers[i].name == "R_eye")
                        {
                            this.m_REyeRenderer = this.m_aHeadRenderers[i];
                        }
                    }
                }
            }
            else
            {
                this.m_aHeadRenderers = null;
            }
        }
        // Gloves and shoes are parented to the master rather than a bone, so SetScale copies the
        // body scale onto them explicitly.
        this.LoadPart(out this.m_GlovesGameObject, out this.m_GlovesRenderer, team.m_GlovesTemplate.m_GlovesMaleMeshFilename, team.m_GlovesTemplate.m_GlovesFemaleMeshFilename, this.m_MasterGameObject.transform, "Gloves");
        this.LoadPart(out this.m_ShoesGameObject, out this.m_ShoesRenderer, team.m_ShoesTemplate.m_ShoesMaleMeshFilename, team.m_ShoesTemplate.m_ShoesFemaleMeshFilename, this.m_MasterGameObject.transform, "Shoes");
        if (this.m_GlovesGameObject != null)
        {
            this.m_GlovesGameObject.AddComponent<CLHS3DObjectPartsInfo>().Setup(this.m_BodyGameObject.transform, this.m_GlovesGameObject.transform);
        }
        if (this.m_ShoesGameObject != null)
        {
            this.m_ShoesGameObject.AddComponent<CLHS3DObjectPartsInfo>().Setup(this.m_BodyGameObject.transform, this.m_ShoesGameObject.transform);
        }
        this.SetupPartTextures(team);
        // The ball and ground ball nodes are required bones of the body rig; missing either one
        // throws.
        Transform ballTransform = CLHSUtilFuncs.FindTransformRecursively(this.m_BodyGameObject.transform, "ball");
        if (ballTransform == null)
        {
            throw new CLHSThrowCommon("No keeper ball");
        }
        this.m_BallNode = ballTransform.gameObject;
        ballTransform = CLHSUtilFuncs.FindTransformRecursively(this.m_BodyGameObject.transform, "ball_ground");
        if (ballTransform == null)
        {
            throw new CLHSThrowCommon("No keeper ground ball");
        }
        this.m_GroundBallNode = ballTransform.gameObject;
        // Parameter IDs and state hashes are computed once here, so per-frame code compares
        // integers rather than strings. State hashes use the full "Base Layer." path because
        // Update compares them with the layer-0 state's nameHash.
        this.m_AnimParamID_Playing = Animator.StringToHash("playing");
        this.m_AnimParamID_Jumping = Animator.StringToHash("jumping");
        this.m_AnimParamID_Moving = Animator.StringToHash("moving");
        this.m_AnimParamID_Sliding = Animator.StringToHash("sliding");
        this.m_AnimParamID_LeftOrRight = Animator.StringToHash("left_or_right");
        this.m_AnimParamID_Success = Animator.StringToHash("success");
        this.m_AnimParamID_Fail = Animator.StringToHash("fail");
        this.m_AnimParamID_GoalDefined = Animator.StringToHash("goaldefined");
        this.m_AnimParamID_Grapped = Animator.StringToHash("grapped");
        this.m_AnimParamID_Standing = Animator.StringToHash("standing");
        this.m_AnimParamID_TotalResult = Animator.StringToHash("totalresult");
        this.m_AnimParamID_Kick = Animator.StringToHash("kick");
        this.m_AnimParamID_IntroDefence = Animator.StringToHash("intro_defence");
        this.m_AnimParamID_IntroKick = Animator.StringToHash("intro_kick");
        this.m_AnimParamID_LockerRoom = Animator.StringToHash("locker_room");
        this.m_AnimParamID_KickReady = Animator.StringToHash("kick_ready");
        this.m_AnimParamID_Sex = Animator.StringToHash("sex");
        this.m_AnimParamID_KickType = Animator.StringToHash("kicktype");
        this.m_AnimParamID_SuccessType = Animator.StringToHash("successtype");
        this.m_AnimParamID_FailType = Animator.StringToHash("failtype");
        this.m_AnimParamID_TeamSetting = Animator.StringToHash("teamsetting");
        this.m_AnimParamID_MeOrEnemy = Animator.StringToHash("me_or_enemy");
        this.m_AnimParamID_Dance = Animator.StringToHash("dance");
        this.m_AnimParamID_WinLoseType = Animator.StringToHash("winlosetype");
        this.m_AnimParamID_Tired = Animator.StringToHash("tired");
        this.m_AnimNameHash_Standing = Animator.StringToHash("Base Layer.standing");
        this.m_AnimNameHash_KickerKick = Animator.StringToHash("Base Layer.kicker_kick");
        this.m_AnimNameHash_KeeperWalk = Animator.StringToHash("Base Layer.keeper_walk");
        this.m_AnimNameHash_KickerWalk = Animator.StringToHash("Base Layer.kicker_walk");
        this.m_AnimNameHash_KickerReady = Animator.StringToHash("Base Layer.kicker_ready");
        this.m_AnimNameHash_Success = Animator.StringToHash("Base Layer.success");
        this.m_AnimNameHash_Fail = Animator.StringToHash("Base Layer.fail");
        this.m_AnimNameHash_Catch = Animator.StringToHash("Base Layer.front_catch");
        this.m_AnimNameHash_PlayerJoin = Animator.StringToHash("Base Layer.player_join");
        this.m_AnimNameHash_IntroMotion = Animator.StringToHash("Base Layer.intro_motion");
        this.m_AnimNameHash_Dance = Animator.StringToHash("Base Layer.dance");
        this.m_AnimNameHash_Dance2 = Animator.StringToHash("Base Layer.dance2");
        this.m_AnimNameHash_Tired = Animator.StringToHash("Base Layer.Tired");
        // The toe nodes may be null; Update reads their positions, when both are found, whenever
        // the shadow is not in defending mode.
        this.m_RToeTransform = CLHSUtilFuncs.FindTransformRecursively(this.m_BodyGameObject.transform, "char02 R Toe0Nub");
        this.m_LToeTransform = CLHSUtilFuncs.FindTransformRecursively(this.m_BodyGameObject.transform, "char02 L Toe0Nub");
        // The 0.7 shadow scale matches the factor SetScale applies, so a figure never rescaled and
        // one scaled by 1 get the same shadow.
        this.m_Shadow = new CGNCharacterShadow();
        this.m_Shadow.SetScale(0.7f);
        return;
    }

    /// <summary>
    /// Applies a part texture, preferring texname. If that fails to load, the default is used when
    /// force is set or when the material has no texture; with force false, the texture already on
    /// the mesh is kept.
    /// </summary>
    private void SetupPartTexture(Renderer renderer, string texname, string defaulttexname, bool force)
    {
        if (renderer == null)
        {
            return;
        }
        Texture2D texture = Resources.Load(texname) as Texture2D;
        if (texture != null)
        {
            renderer.material.mainTexture = texture;
        }
        else if (force || renderer.material.mainTexture == null)
        {
            renderer.material.mainTexture = CLHSUtilFuncs.LoadResource<Texture2D>(defaulttexname);
        }
        return;
    }

    /// <summary>
    /// givenIndex is the head slot's variation. It indexes both the four-entry default head arrays
    /// and the body template's skin texture arrays, so it must lie in 0 to 3. Slots 0 to 4 of
    /// m_aPartTextureFilename map to body, head, hair, gloves and shoes.
    /// </summary>
    public void SetupPartTextures(CGNTeam team)
    {
        int givenIndex = team.m_aPartTextureVariations[1];
        string headTexture = (team.m_Sex == CGNSaveData.ESex.SEX_FEMALE) ? s_aFemaleDefaultHeadTextures[givenIndex] : s_aMaleDefaultHeadTextures[givenIndex];
        // force is true unless the team is marked m_NoCostume. With m_NoCostume, a part whose
        // texture file is missing keeps the mesh's own texture.
        bool force = !team.m_NoCostume;
        this.SetupPartTexture(this.m_BodyRenderer, team.m_aPartTextureFilename[0].GetString(), "MESH/char02_body1", force);
        this.SetupPartTexture(this.m_HeadRenderer, team.m_aPartTextureFilename[1].GetString(), headTexture, force);
        this.SetupPartTexture(this.m_HairRenderer, team.m_aPartTextureFilename[2].GetString(), (team.m_Sex == CGNSaveData.ESex.SEX_FEMALE) ? "MESH/char01_hair1" : "MESH/char02_hair1", force);
        this.SetupPartTexture(this.m_GlovesRenderer, team.m_aPartTextureFilename[3].GetString(), "MESH/char02_gloves1", force);
        this.SetupPartTexture(this.m_ShoesRenderer, team.m_aPartTextureFilename[4].GetString(), "MESH/char02_shoes1", force);
        if (this.m_BodySkinRenderer != null)
        {
            string skinTexture = (team.m_Sex == CGNSaveData.ESex.SEX_FEMALE) ? team.m_BodyTemplate.m_aFemaleBodySkinTextureNames[givenIndex] : team.m_BodyTemplate.m_aMaleBodySkinTextureNames[givenIndex];
            if (!string.IsNullOrEmpty(skinTexture))
            {
                this.m_BodySkinRenderer.material.mainTexture = CLHSUtilFuncs.LoadResource<Texture2D>(skinTexture);
            }
        }
        // The eyes copy the head's texture, so this must run after the head texture is set above.
        if (this.m_HeadRenderer != null)
        {
            if (this.m_LEyeRenderer != null)
            {
                this.m_LEyeRenderer.material.mainTexture = this.m_HeadRenderer.material.mainTexture;
            }
            if (this.m_REyeRenderer != null)
            {
                this.m_REyeRenderer.material.mainTexture = this.m_HeadRenderer.material.mainTexture;
            }
        }
        // Needs m_BacknumberRanderer, which InitCharacter ensures by throwing when it is missing.
        this.SetBackNumber(team.m_BackNumber);
        return;
    }

    /// <summary>
    /// Loads the texture named after the number, with no zero padding: 7 gives Mesh/BackNo/7 and 42
    /// gives Mesh/BackNo/42. Negative values map to 99, and values of 100 or more map to 00.
    /// </summary>
    public void SetBackNumber(int number)
    {
        string text;
        if (number < 0)
        {
            text = "99";
        }
        else if (number >= 100)
        {
            text = "00";
        }
        else
        {
            text = number.ToString();
        }
        this.m_BacknumberRanderer.material.mainTexture = CLHSUtilFuncs.LoadResource<Texture2D>("Mesh/BackNo/" + text);
        return;
    }

    /// <summary>
    /// On false, the body object stays active, so its animator and bones keep updating, while the
    /// body, back number and skin renderers, the part objects, the effects and the shadow are
    /// hidden. On true, the body object is also activated in case SetActiveGameObjects turned it
    /// off.
    /// </summary>
    public void SetActiveVisualOnly(bool data)
    {
        if (data)
        {
            this.m_BodyGameObject.SetActive(data);
        }
        this.m_BodyRenderer.enabled = data;
        this.m_BacknumberRanderer.enabled = data;
        if (this.m_BodySkinRenderer != null)
        {
            this.m_BodySkinRenderer.enabled = data;
        }
        if (this.m_HeadGameObject != null)
        {
            this.m_HeadGameObject.SetActive(data);
        }
        if (this.m_HairGameObject != null)
        {
            this.m_HairGameObject.SetActive(data);
        }
        if (this.m_GlovesGameObject != null)
        {
            this.m_GlovesGameObject.SetActive(data);
        }
        if (this.m_ShoesGameObject != null)
        {
            this.m_ShoesGameObject.SetActive(data);
        }
        for (int i = 0; i < this.m_BodyEffects.Count; i++)
        {
            if (data)
            {
                this.m_BodyEffects[i].Show();
            }
            else
            {
                this.m_BodyEffects[i].Hide();
            }
        }
        if (this.m_Shadow != null)
        {
            if (data)
            {
                this.m_Shadow.Show();
            }
            else
            {
                this.m_Shadow.Hide();
            }
        }
        return;
    }

    /// <summary>
    /// Unlike SetActiveVisualOnly, this deactivates the body object itself, which halts its
    /// animator, and it leaves body effects untouched.
    /// </summary>
    public void SetActiveGameObjects(bool data)
    {
        this.m_BodyGameObject.SetActive(data);
        if (this.m_HeadGameObject != null)
        {
            this.m_HeadGameObject.SetActive(data);
        }
        if (this.m_HairGameObject != null)
        {
            this.m_HairGameObject.SetActive(data);
        }
        if (this.m_GlovesGameObject != null)
        {
            this.m_GlovesGameObject.SetActive(data);
        }
        if (this.m_ShoesGameObject != null)
        {
            this.m_ShoesGameObject.SetActive(data);
        }
        if (this.m_Shadow != null)
        {
            if (data)
            {
                this.m_Shadow.Show();
            }
            else
            {
                this.m_Shadow.Hide();
            }
        }
        return;
    }

    /// <summary>
    /// Converts the fixed-point value through double to float and applies it uniformly. For
    /// example, 1.2 gives a body scale of (1.2, 1.2, 1.2) and a shadow scale of 0.84.
    /// </summary>
    public virtual void SetScale(StrTALDELORFixedPoint data)
    {
        float scale = (float) (double) data;
        this.m_BodyGameObject.transform.localScale = new Vector3(scale, scale, scale);
        if (this.m_GlovesGameObject != null)
        {
            this.m_GlovesGameObject.transform.localScale = this.m_BodyGameObject.transform.localScale;
        }
        if (this.m_ShoesGameObject != null)
        {
            this.m_ShoesGameObject.transform.localScale = this.m_BodyGameObject.transform.localScale;
        }
        if (this.m_Shadow != null)
        {
            this.m_Shadow.SetScale((0.7f * scale));
        }
        return;
    }

    public float GetHeight()
    {
        // Returns 1.15 times the body's x scale, for example 2.3 at scale 2. It relies on SetScale
        // keeping the scale uniform.
        return (1.15f * this.m_BodyGameObject.transform.localScale.x);
    }

    /// <summary>
    /// Runs each frame after InitCharacter and needs m_Animator. isDefending is true only while the
    /// stage's computing object is playing, this figure is its current keeper, and the keeper's
    /// owner allows setting defence. While it is true, the shadow and blinking are left alone.
    /// </summary>
    public virtual void Update()
    {
        CGNStageClient client = CGNStageClient.s_Singleton.m_Value;
        bool isDefending = client != null
            && client.m_Computing != null
            && this == client.m_Computing.m_CurrentKeeper
            && client.m_Computing.m_Status == CGNComputing.EStatus.STATUS_PLAYING
            && client.m_Computing.m_CurrentKeeper.m_Owner.IsDefenceSettable();
        if (this.m_Shadow != null && !isDefending && this.m_RToeTransform != null && this.m_LToeTransform != null)
        {
            // The shadow sits at the midpoint of the two toe tips; for example, toes at x = 0.2
            // and x = -0.2 put it at x = 0.
            this.m_Shadow.SetPosition((this.m_RToeTransform.position + this.m_LToeTransform.position) / 2f);
            this.m_Shadow.SetXRotation(0f);
        }
        if (!isDefending && !this.m_NoBlink)
        {
            this.m_BlinkTimer -= CLHSTime.s_DeltaTime;
            if (this.m_BlinkTimer <= 0f)
            {
                this.Blink();
                // Random.value lies between 0 and 1, so the next blink comes within 0 to 8
                // seconds.
                this.m_BlinkTimer = UnityEngine.Random.value * 8f;
            }
        }
        // Only the base layer is watched. Each change is reported once with the previous hash,
        // which is 0 on the first change after construction.
        if (this.m_CurrentAnimNameHash != this.m_Animator.GetCurrentAnimatorStateInfo(0).nameHash)
        {
            int oldNameHash = this.m_CurrentAnimNameHash;
            this.m_CurrentAnimNameHash = this.m_Animator.GetCurrentAnimatorStateInfo(0).nameHash;
            this.AnimStateIsChanged(oldNameHash, this.m_CurrentAnimNameHash);
        }
        return;
    }

    /// <summary>
    /// Plays the eye_close clip on the head's legacy Animation component. Nothing happens when
    /// there is no head or no such component.
    /// </summary>
    public void Blink()
    {
        if (this.m_HeadGameObject != null && this.m_HeadGameObject.animation != null)
        {
            this.m_HeadGameObject.animation.Play("eye_close");
        }
        return;
    }

    /// <summary>
    /// Switches one renderer between the transparent shader with the given alpha and the toon
    /// shader. Shader and colour are assigned only when they differ from the current values.
    /// </summary>
    private void SetTransparent(Renderer renderer, bool transparent, float alpha)
    {
        if (renderer == null)
        {
            return;
        }
        if (transparent)
        {
            if (renderer.material.shader.name != "Transparent/Diffuse")
            {
                renderer.material.shader = Shader.Find("Transparent/Diffuse");
            }
            Color color = renderer.material.color;
            color.a = alpha;
            if (renderer.material.color != color)
            {
                renderer.material.color = color;
            }
        }
        else if (renderer.material.shader.name != "Toon/Lighted")
        {
            renderer.material.shader = Shader.Find("Toon/Lighted");
        }
        return;
    }

    public void SetTransparent(bool transparent, float alpha)
    {
        if (this.m_aBodyRenderers != null)
        {
            for (int index = 0; index < this.m_aBodyRenderers.Length; index++)
            {
                // The back number is always passed as transparent, so it keeps the transparent
                // shader even when the rest of the figure is opaque, and it takes alpha in both
                // cases.
                this.SetTransparent(this.m_aBodyRenderers[index], transparent || (this.m_aBodyRenderers[index] == this.m_BacknumberRanderer), alpha);
            }
        }
        if (this.m_aHeadRenderers != null)
        {
            for (int index = 0; index < this.m_aHeadRenderers.Length; index++)
            {
                this.SetTransparent(this.m_aHeadRenderers[index], transparent, alpha);
            }
        }
        // m_HeadRenderer is also inside m_aHeadRenderers, so it is visited twice; on the second
        // visit the change checks find nothing to assign.
        this.SetTransparent(this.m_HeadRenderer, transparent, alpha);
        this.SetTransparent(this.m_HairRenderer, transparent, alpha);
        this.SetTransparent(this.m_GlovesRenderer, transparent, alpha);
        this.SetTransparent(this.m_ShoesRenderer, transparent, alpha);
        return;
    }

    /// <summary>
    /// Called from Update when the base-layer animator state changes. The base version does
    /// nothing, so subclasses can react to specific state hashes.
    /// </summary>
    protected virtual void AnimStateIsChanged(int oldnamehash, int newnamehash)
    {
        return;
    }


    // Fields
    public const int c_NumSkinColors = 4;
    /// <summary>
    /// Root of the instantiated body prefab; destroying it in Dispose removes the body and anything
    /// still parented to it.
    /// </summary>
    public GameObject m_MasterGameObject;
    public GameObject m_BodyGameObject;
    public GameObject m_HeadGameObject;
    public GameObject m_HairGameObject;
    public GameObject m_GlovesGameObject;
    public GameObject m_ShoesGameObject;
    public Renderer[] m_aBodyRenderers;
    public Renderer[] m_aHeadRenderers;
    public Renderer m_BodyRenderer;
    /// <summary>
    /// Renderer for the back number texture; SetBackNumber swaps its texture and SetTransparent
    /// keeps it transparent.
    /// </summary>
    public Renderer m_BacknumberRanderer;
    public Renderer m_BodySkinRenderer;
    public Renderer m_HeadRenderer;
    public Renderer m_HairRenderer;
    public Renderer m_GlovesRenderer;
    public Renderer m_ShoesRenderer;
    public Renderer m_LEyeRenderer;
    public Renderer m_REyeRenderer;
    public Animator m_Animator;
    /// <summary>
    /// Added by InitCharacter to the animated body; it is protected so subclasses can drive its
    /// weights and targets.
    /// </summary>
    protected CGNKeeperIK m_IK;
    public GameObject m_BallNode;
    public GameObject m_GroundBallNode;
    public CGNSaveData.ESex m_Sex;
    /// <summary>
    /// Initialized with the instance, so ClearBodyEffects works even before InitCharacter.
    /// </summary>
    public List<CLHSEffectBase> m_BodyEffects = new List<CLHSEffectBase>();
    /// <summary>
    /// Animator parameter IDs filled by InitCharacter from the parameter names; all zero before
    /// that.
    /// </summary>
    public int m_AnimParamID_Playing;
    public int m_AnimParamID_Jumping;
    public int m_AnimParamID_Moving;
    public int m_AnimParamID_Sliding;
    public int m_AnimParamID_LeftOrRight;
    public int m_AnimParamID_Success;
    public int m_AnimParamID_Fail;
    public int m_AnimParamID_GoalDefined;
    public int m_AnimParamID_Grapped;
    public int m_AnimParamID_Standing;
    public int m_AnimParamID_TotalResult;
    public int m_AnimParamID_Kick;
    public int m_AnimParamID_IntroDefence;
    public int m_AnimParamID_IntroKick;
    public int m_AnimParamID_LockerRoom;
    public int m_AnimParamID_KickReady;
    public int m_AnimParamID_Sex;
    public int m_AnimParamID_KickType;
    public int m_AnimParamID_SuccessType;
    public int m_AnimParamID_FailType;
    public int m_AnimParamID_TeamSetting;
    public int m_AnimParamID_MeOrEnemy;
    public int m_AnimParamID_Dance;
    public int m_AnimParamID_WinLoseType;
    public int m_AnimParamID_Tired;
    /// <summary>
    /// Full-path hashes of base-layer states, for comparison with m_CurrentAnimNameHash.
    /// </summary>
    public int m_AnimNameHash_Standing;
    public int m_AnimNameHash_KickerKick;
    public int m_AnimNameHash_KeeperWalk;
    public int m_AnimNameHash_KickerWalk;
    public int m_AnimNameHash_KickerReady;
    public int m_AnimNameHash_Success;
    public int m_AnimNameHash_Fail;
    public int m_AnimNameHash_Catch;
    public int m_AnimNameHash_PlayerJoin;
    public int m_AnimNameHash_IntroMotion;
    public int m_AnimNameHash_Dance;
    public int m_AnimNameHash_Dance2;
    public int m_AnimNameHash_Tired;
    /// <summary>
    /// Last base-layer state hash seen by Update; starts at 0.
    /// </summary>
    public int m_CurrentAnimNameHash;
    public Transform m_RToeTransform;
    public Transform m_LToeTransform;
    public CGNCharacterShadow m_Shadow;
    /// <summary>
    /// When set, Update skips the blink countdown.
    /// </summary>
    public bool m_NoBlink;
    /// <summary>
    /// Seconds until the next blink; Update counts it down.
    /// </summary>
    protected float m_BlinkTimer;
    /// <summary>
    /// One generator shared by all WearRandomEquips calls.
    /// </summary>
    private static System.Random s_WearRandom = new System.Random();
    /// <summary>
    /// Indexed by the head variation in SetupPartTextures, so its four entries line up with
    /// c_NumSkinColors.
    /// </summary>
    private static string[] s_aMaleDefaultHeadTextures = new string[] { "MESH/char02_face1_01", "MESH/char02_face1_02", "MESH/char02_face1_03", "MESH/char02_face1_04" };
    private static string[] s_aFemaleDefaultHeadTextures = new string[] { "MESH/char01_face1_01", "MESH/char01_face1_02", "MESH/char01_face1_03", "MESH/char01_face1_04" };
}
