/*
 * Builds and runs the timed stream of level items (shurikens, coins, money bags and text
 * indicators) from JSON stage data. Once the scene is no longer paused, Update loads one of two
 * JSON files for each of four stages through Resources, joins their item details, and turns them
 * into a queue of GameItem entries that hold spawn timing, origin and speed ranges, and item type
 * lists. LateUpdate starts ManageLavels, which spawns an item's objects when its time stamp is
 * reached, drops them once they are deactivated, and reschedules the item. GenerateGameObject
 * pools instances per ItemType and reuses inactive ones before instantiating prefabs. The static
 * GameItem.StartTime and EndTime are shared by every item and mark the current timing window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LavelGenerator : MonoBehaviour {

    public GameObject coinPrefab;

    public GameObject moneyPrefab;

    public GameObject shurikenPrefab1;

    public GameObject shurikenPrefab2;

    public GameObject shurikenPrefab3;

    public GameObject shurikenPrefab4;

    public GameObject gameLavelIndicatorPrefab;

    /// <summary>
    /// All sprites under the Shurikens resource folder; only the SHURIKEN_RANDOM case reads it, to
    /// pick one at random.
    /// </summary>
    private Sprite[] shurikensSprites;

    /// <summary>
    /// One GameItem per ItemDetail; entries are reused by index when the levels are built again,
    /// and ManageLavels walks the list every pass.
    /// </summary>
    private List<GameItem> gameItemQueue = new List<GameItem>();

    /// <summary>
    /// Pool of spawned objects per item type. Objects stay in their list after being deactivated so
    /// GenerateGameObject can hand them out again.
    /// </summary>
    private Dictionary<ItemType, List<GameObject>> gameObjectDictionary = new Dictionary<ItemType, List<GameObject>>();

    /// <summary>
    /// Holds the sprites for the four fixed shuriken types, filled in Start, so a pooled object can
    /// be given the right sprite again when it is reused.
    /// </summary>
    private Dictionary<ItemType, Sprite> spriteDictionary = new Dictionary<ItemType, Sprite>();

    /// <summary>
    /// Base spacing between neighbouring objects of one item, multiplied by that pair's gap scale
    /// in AddGameObjectToItem.
    /// </summary>
    private float defaultGap = 0.1f;

    /// <summary>
    /// Makes Update call CreateGameLavels only once, on the first frame the scene is not PAUSED.
    /// </summary>
    private bool isGameLavelCreated = false;

    private SceneOneManager sceneOneManager;

    private void Start() {
        // Update reads this reference every frame, so the scene must contain a SceneOneManager.
        sceneOneManager = FindObjectOfType<SceneOneManager>();
        shurikensSprites = Resources.LoadAll<Sprite>("Shurikens");

        Sprite shuriken1 = Resources.Load<Sprite>("Shurikens/Shuriken1");
        // Dictionary.Add throws on a duplicate key; Start runs once per component, so each key is
        // added once.
        spriteDictionary.Add(ItemType.SHURIKEN1, shuriken1);

        Sprite shuriken2 = Resources.Load<Sprite>("Shurikens/Shuriken2");
        spriteDictionary.Add(ItemType.SHURIKEN2, shuriken2);

        Sprite shuriken3 = Resources.Load<Sprite>("Shurikens/Shuriken3");
        spriteDictionary.Add(ItemType.SHURIKEN3, shuriken3);

        Sprite shuriken4 = Resources.Load<Sprite>("Shurikens/Shuriken4");
        spriteDictionary.Add(ItemType.SHURIKEN4, shuriken4);

        isGameLavelCreated = false;
    }

    /// <summary>
    /// Random.Range with int arguments excludes its upper bound, so each stage file name ends in 0
    /// or 1. Resources.Load returns null for a missing asset, and reading .text would then throw.
    /// </summary>
    public void CreateGameLavels() {
        
        string gameLavel0Path = "game_play_data_stage0_" + UnityEngine.Random.Range(0, 2);
        TextAsset jsonTextFile0 = Resources.Load<TextAsset>(gameLavel0Path);
        Item gameLavel0 = JsonUtility.FromJson<Item>(jsonTextFile0.text);

        string gameLavel1Path = "game_play_data_stage1_" + UnityEngine.Random.Range(0, 2);
        TextAsset jsonTextFile1 = Resources.Load<TextAsset>(gameLavel1Path);
        Item gameLavel1 = JsonUtility.FromJson<Item>(jsonTextFile1.text);

        string gameLavel2Path = "game_play_data_stage2_" + UnityEngine.Random.Range(0, 2);
        TextAsset jsonTextFile2 = Resources.Load<TextAsset>(gameLavel2Path);
        Item gameLavel2 = JsonUtility.FromJson<Item>(jsonTextFile2.text);

        string gameLavel3Path = "game_play_data_stage3_" + UnityEngine.Random.Range(0, 2);
        TextAsset jsonTextFile3 = Resources.Load<TextAsset>(gameLavel3Path);
        Item gameLavel3 = JsonUtility.FromJson<Item>(jsonTextFile3.text);

        // Stage items are joined in order. For example, stage lengths 3, 5, 2 and 4 give 14 slots,
        // with stage 1 starting at index 3, stage 2 at 8 and stage 3 at 10.
        ItemDetail[] itemDetails = new ItemDetail[gameLavel0.Items.Length + gameLavel1.Items.Length + gameLavel2.Items.Length + gameLavel3.Items.Length];
        gameLavel0.Items.CopyTo(itemDetails, 0);
        gameLavel1.Items.CopyTo(itemDetails, gameLavel0.Items.Length);
        gameLavel2.Items.CopyTo(itemDetails, gameLavel0.Items.Length + gameLavel1.Items.Length);
        gameLavel3.Items.CopyTo(itemDetails, gameLavel0.Items.Length + gameLavel1.Items.Length + gameLavel2.Items.Length); 

        InitializeGameItemsQueue(itemDetails);

        // Only the temporary array's slots are nulled. The ItemDetail objects themselves are not
        // changed.
        Array.Clear(itemDetails, 0, itemDetails.Length);
    }

    private void Update() {
        // The flag is set before the call, so the levels are built once even if the scene is
        // paused again later.
        if (sceneOneManager.CurrentSceneStatus != SceneOneManager.SceneStatus.PAUSED && !isGameLavelCreated) {
            isGameLavelCreated = true;
            CreateGameLavels();
        }
    }

    /// <summary>
    /// Keeps LateUpdate from starting a second ManageLavels while one is still waiting on its
    /// yield.
    /// </summary>
    bool isManageLavelInProgress = false;
    private void LateUpdate() {
        if (!isManageLavelInProgress) {
            // StartCoroutine runs the whole loop at once, up to the yield. The flag clears when
            // the coroutine resumes on the next frame, so in practice there is one pass per frame.
            StartCoroutine(ManageLavels());
        }
    }

    /// <summary>
    /// Handles each item in one of two ways: if it has no objects and is due, it spawns them;
    /// otherwise it prunes deactivated objects and, once none are left, reschedules the item.
    /// </summary>
    private IEnumerator ManageLavels() {
        isManageLavelInProgress = true;
        for (int queueIndex = 0; queueIndex < gameItemQueue.Count; queueIndex++) {

            GameItem gameItem = gameItemQueue[queueIndex];

            //If there is no gameObjects related to this game item and its time stamp is reached
            if ((gameItem.gameObjects.Count == 0) && (gameItem.TimeStamp <= Time.time)) {
                AddGameObjectToItem(gameItem);
            }
            //If there are game objects previously created for this game item
            else if(gameItem.gameObjects.Count != 0) {
                // Iterating backwards means removals do not shift entries that have not been
                // visited yet.
                for (int i = gameItem.gameObjects.Count - 1; i >= 0; i--) {
                    GameObject gameObject = gameItem.gameObjects[i];
                    if(!gameObject.activeInHierarchy) {
                        gameItem.gameObjects.Remove(gameObject);
                    }
                }
                if(gameItem.gameObjects.Count == 0) {
                    // The next spawn is measured from the shared window end, not from now. For
                    // example, with EndTime 20 and an interval of 4, the item next spawns at 24.
                    gameItem.TimeStamp = GameItem.EndTime + gameItem.TimeInterval;
                    gameItem.Origin = Vector2.zero;
                    gameItem.Speed = Vector2.zero;
                    gameItem.OrientationDirection = -1;

                    //Randomize the item type
                    Utility.Shuffle(gameItem.itemTypes);

                    //--Swap game item state--
                    if (GameItem.EndTime <= Time.time) {
                        float tempStartTime = GameItem.StartTime;
                        GameItem.StartTime = GameItem.EndTime;
                        GameItem.EndTime = GameItem.EndTime + (GameItem.EndTime - tempStartTime);
                    }
                }
            }       
        }

        yield return null;
        isManageLavelInProgress = false;
    }

    /// <summary>
    /// Overwrites the existing GameItems by index and appends new ones beyond the queue's length.
    /// Queue entries past itemDetails.Length are left as they are. The smallest and largest time
    /// stamps become the shared window.
    /// </summary>
    private void InitializeGameItemsQueue(ItemDetail[] itemDetails) {
        // Both bounds start at the current time, so StartTime is never later than now and EndTime
        // never earlier. For reused items at time 100 with TimeDiffs 2, 5 and 9, StartTime stays
        // 100 and EndTime becomes 109.
        float startTime = Time.time;
        float endTime = Time.time;

        if (itemDetails == null) {
            return;
        }
        
        //Reset game items configuration based on difficulity level
        for (int i = 0; i < itemDetails.Length; i++) {
            ItemDetail itemDetail = itemDetails[i];
            GameItem gameItem = null;
            if(i < gameItemQueue.Count) {
                gameItem = gameItemQueue[i];
                // Clearing forgets the objects without deactivating them. They stay in
                // gameObjectDictionary and become reusable only once they are deactivated
                // elsewhere.
                gameItem.gameObjects.Clear();
                gameItem.TimeInterval = itemDetail.TimeDiff;
                gameItem.TimeStamp = itemDetail.TimeDiff + Time.time;
                gameItem.GameLavel = itemDetail.GameLavel;
                gameItem.OriginMinX = itemDetail.OriginMinX;
                gameItem.OriginMinY = itemDetail.OriginMinY;
                gameItem.OriginMaxX = itemDetail.OriginMaxX;
                gameItem.OriginMaxY = itemDetail.OriginMaxY;
                gameItem.SpeedMinX = itemDetail.SpeedMinX;
                gameItem.SpeedMinY = itemDetail.SpeedMinY;
                gameItem.SpeedMaxX = itemDetail.SpeedMaxX;
                gameItem.SpeedMaxY = itemDetail.SpeedMaxY;
                gameItem.OrientationDirectionMin = itemDetail.OrientationDirectionMin;
                gameItem.OrientationDirectionMax = itemDetail.OrientationDirectionMax;
                gameItem.Text = itemDetail.Text;
                gameItem.SetItemTypes(itemDetail.ItemTypes);
                gameItem.SetGapScale(itemDetail.GapScales);
            } else {
                gameItem = new GameItem(itemDetail.TimeDiff, itemDetail.GameLavel, itemDetail.OriginMinX, itemDetail.OriginMinY, itemDetail.OriginMaxX, itemDetail.OriginMaxY, itemDetail.SpeedMinX, itemDetail.SpeedMinY,
                    itemDetail.SpeedMaxX, itemDetail.SpeedMaxY, itemDetail.OrientationDirectionMin, itemDetail.OrientationDirectionMax, itemDetail.ItemTypes, itemDetail.GapScales, itemDetail.Text);
                gameItemQueue.Add(gameItem);
            }

            if(gameItem.TimeStamp <= startTime) {
                startTime = gameItem.TimeStamp;
            }

            if (gameItem.TimeStamp >= endTime) {
                endTime = gameItem.TimeStamp;
            }
        }
        GameItem.StartTime = startTime;
        GameItem.EndTime = endTime;
    }

    /// <summary>
    /// Places an item's objects in a chain. The first sits at the item's Origin, and each later one
    /// is pushed back along the orientation from the one before it by half of each width plus the
    /// gap.
    /// </summary>
    private void AddGameObjectToItem(GameItem gameItem) {
        GameObject previousGameObject = null;
        List<ItemType> itemTypes = gameItem.itemTypes;
        Vector2 origin = gameItem.Origin;
        for (int itemTypeIndex = 0; itemTypeIndex < itemTypes.Count; itemTypeIndex++) {
            ItemType itemType = itemTypes[itemTypeIndex];
            GameObject gameObject = GenerateGameObject(gameItem, itemType);
            Vector2 gameObjectOrigin = origin;
            //Find game object origin distance based on wt of it's previous game object
            if (itemTypeIndex != 0 && previousGameObject != null) {
                gameObjectOrigin = previousGameObject.transform.position;
                float gapScale = 1f;
                // GapScales[k] spaces object k+1 from object k, and missing entries default to 1.
                // For example, widths 0.5 and 0.3 with scale 2 give a distance of 0.25 + 0.15 +
                // 0.2 = 0.6.
                if (itemTypeIndex - 1 < gameItem.GapScales.Count) {
                    gapScale = gameItem.GapScales[itemTypeIndex - 1];
                }
                float gap = defaultGap * gapScale;
                float gameObjectsWidth = (previousGameObject.GetComponent<Renderer>().bounds.size.x / 2) + (gameObject.GetComponent<Renderer>().bounds.size.x / 2) + gap;
                float orientationDirection = gameItem.OrientationDirection;
                Vector2 vectorDirection = Utility.DegreeToVector2(orientationDirection);
                Vector2 distanceFromPreviousGameObject = vectorDirection * gameObjectsWidth;
                // Subtracting places each object behind the previous one: with a direction of (1,
                // 0) and a distance of 0.6, the next object lands 0.6 to the left.
                gameObjectOrigin -= distanceFromPreviousGameObject;
            }
            gameObject.transform.position = gameObjectOrigin;
            gameItem.gameObjects.Add(gameObject);
            previousGameObject = gameObject;
        }
    }

    /// <summary>
    /// Takes the first inactive pooled instance of the type, or instantiates the matching prefab.
    /// It then sets the sprite, speed and scale, and activates the object.
    /// </summary>
    private GameObject GenerateGameObject(GameItem gameItem, ItemType itemType) {
        List<GameObject> gameObjectList;
        gameObjectDictionary.TryGetValue(itemType, out gameObjectList);
        if (gameObjectList == null) {
            gameObjectList = new List<GameObject>();
            gameObjectDictionary.Add(itemType, gameObjectList);
        }
        // An object counts as free only while it is inactive in the hierarchy, so objects still on
        // screen are never handed out twice.
        GameObject gameObject = gameObjectList.Find(gObj => !gObj.activeInHierarchy);
        if(gameObject == null) {
            switch (itemType) {
                case ItemType.NONE: gameObject = Instantiate(shurikenPrefab1); break;
                case ItemType.SHURIKEN1: gameObject = Instantiate(shurikenPrefab1); break;
                case ItemType.SHURIKEN2: gameObject = Instantiate(shurikenPrefab2); break;
                case ItemType.SHURIKEN3: gameObject = Instantiate(shurikenPrefab3); break;
                case ItemType.SHURIKEN4: gameObject = Instantiate(shurikenPrefab4); break;
                case ItemType.SHURIKEN_RANDOM: gameObject = Instantiate(shurikenPrefab1); break;
                case ItemType.COIN: gameObject = Instantiate(coinPrefab); break;
                case ItemType.MONEY_BAG: gameObject = Instantiate(moneyPrefab); break;
                case ItemType.TEXT: gameObject = Instantiate(gameLavelIndicatorPrefab); break;
            }
            // The new instance joins the pool, so it can be reused once it has been deactivated.
            gameObjectList.Add(gameObject);
        }

        // Scale is copied from the type's prefab on every call, so reused instances start from the
        // prefab scale.
        Vector3 localScale = Vector3.zero;
        switch (itemType) {
            case ItemType.NONE:
            case ItemType.SHURIKEN1: { localScale = shurikenPrefab1.transform.localScale; SpriteRenderer spriteRenderer = gameObject.GetComponent<SpriteRenderer>(); Sprite sprite; spriteDictionary.TryGetValue(itemType, out sprite); spriteRenderer.sprite = sprite; Shuriken shurikenComponent = gameObject.GetComponent<Shuriken>(); shurikenComponent.speed = gameItem.Speed; } break;
            case ItemType.SHURIKEN2: { localScale = shurikenPrefab2.transform.localScale; SpriteRenderer spriteRenderer = gameObject.GetComponent<SpriteRenderer>(); Sprite sprite; spriteDictionary.TryGetValue(ItemType.SHURIKEN2, out sprite); spriteRenderer.sprite = sprite; Shuriken shurikenComponent = gameObject.GetComponent<Shuriken>(); shurikenComponent.speed = gameItem.Speed; } break;
            case ItemType.SHURIKEN3: { localScale = shurikenPrefab3.transform.localScale; SpriteRenderer spriteRenderer = gameObject.GetComponent<SpriteRenderer>(); Sprite sprite; spriteDictionary.TryGetValue(ItemType.SHURIKEN3, out sprite); spriteRenderer.sprite = sprite; Shuriken shurikenComponent = gameObject.GetComponent<Shuriken>(); shurikenComponent.speed = gameItem.Speed; } break;
            case ItemType.SHURIKEN4: { localScale = shurikenPrefab4.transform.localScale; SpriteRenderer spriteRenderer = gameObject.GetComponent<SpriteRenderer>(); Sprite sprite; spriteDictionary.TryGetValue(ItemType.SHURIKEN4, out sprite); spriteRenderer.sprite = sprite; Shuriken shurikenComponent = gameObject.GetComponent<Shuriken>(); shurikenComponent.speed = gameItem.Speed; } break;
            case ItemType.SHURIKEN_RANDOM: {
                    localScale = shurikenPrefab1.transform.localScale;
                    if (shurikensSprites.Length > 0) {
                        SpriteRenderer spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
                        // The int overload excludes the upper bound, so the index always falls
                        // within the array.
                        int randomIndex = UnityEngine.Random.Range(0, shurikensSprites.Length);
                        spriteRenderer.sprite = shurikensSprites[randomIndex];
                    }
                    Shuriken shurikenComponent = gameObject.GetComponent<Shuriken>(); shurikenComponent.speed = gameItem.Speed;
                }
                break;
            // The float overload of Random.Range gives an animation speed between 0.4 and 0.8
            // inclusive.
            case ItemType.COIN: { localScale = coinPrefab.transform.localScale; Diamond diamondComponent = gameObject.GetComponent<Diamond>(); diamondComponent.speed = gameItem.Speed; diamondComponent.animationSpeed = UnityEngine.Random.Range(0.4f, 0.8f); } break;
            case ItemType.MONEY_BAG: { localScale = moneyPrefab.transform.localScale; DiamondBag diamondBagComponent = gameObject.GetComponent<DiamondBag>(); diamondBagComponent.speed = gameItem.Speed; } break;
            case ItemType.TEXT: { localScale = gameLavelIndicatorPrefab.transform.localScale; GameTextDisplayer gameTextDisplayerComponent = gameObject.GetComponent<GameTextDisplayer>(); gameTextDisplayerComponent.SetText(gameItem.Text); gameTextDisplayerComponent.speed = gameItem.Speed; } break;
        }
        // Activating here takes the object out of the pool's inactive search until something
        // deactivates it.
        gameObject.SetActive(true);
        gameObject.transform.localScale = localScale;
        return gameObject;
    }
}
