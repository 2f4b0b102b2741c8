// 同一個類別的其他名稱(舊版程式碼使用的名稱)
global using Mit2DUtility = MinoLinUtility;
global using Dalvitix2DUtility = MinoLinUtility;
global using VeldavelServerService = SwdServerService;
global using DalvitixShadowText = MitShadowText;
global using DalvitixOutlineText = MitOutlineText;
global using MinoLinCamera = Mit2DCamera;
global using VELDAVELServerSetting = ServerSetting;
global using cGameData = GameDataManager;
global using FBResult_AppRequest = FB_AppRequest;
global using FBResult_AppInstalled = FB_AppInstalled;
