/*
 * Reads and writes AvatarEntity records in a Siaqodb object database from DatabaseFactory,
 * filtering by floor, dimension and id fields; GetFriendEntities and GetFriendResidents use the
 * friend instance, every other query uses the main one. If loading all avatars of a dimension
 * fails, GetEntities falls back to GetRecoveredAvatar, which probes objects by OID, repairs floor
 * assignments against FloorEntityManager's floor list, renumbers per-floor order and then drops
 * and rewrites the whole stored type. Writes go through a transaction for single and batch saves,
 * plus untransacted full and single-field saves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameTables;
using Sqo;
using Sqo.Transactions;

namespace CrazyTowerDatabase
{
/// <summary>
/// アバターエンティティマネージャクラス
/// </summary>
public class AvatarEntityManager
{
    /// <summary>
    /// 全エンティティ取得
    /// </summary>
    public static List<AvatarEntity> GetEntities(ref bool didRecovery,int dim)
    {
        List<AvatarEntity> entities = null;
        Siaqodb instance = DatabaseFactory.GetInstance();

        // The query is lazy and only runs inside the try below, so a read failure is caught there.
        // An empty avatar_name_id marks an unused slot, which GetEmptyEntity looks for, so such
        // entries are left out here.
        IEnumerable<AvatarEntity> lists = instance.Cast<AvatarEntity>().Where(avatar => (avatar.avatar_name_id != string.Empty) && avatar.dimension == dim);

        try{
            entities = lists.ToList();
        }
        catch(Exception e){
            // Recovery rebuilds the table for every dimension and only then filters by dim.
            // FindAll returns a list, possibly empty, so didRecovery becomes true whenever this
            // path runs.
            entities = GetRecoveredAvatar().FindAll(avatar => (avatar.avatar_name_id != string.Empty) && avatar.dimension == dim);
            didRecovery     = (entities != null)? true: false;
        }
    
        return entities;
    }
    
    public static List<AvatarEntity> GetEntitiesExcept(int dim)
    {
        // No recovery path here: a failing read throws to the caller.
        Siaqodb instance = DatabaseFactory.GetInstance();
        
        IEnumerable<AvatarEntity> lists = instance.Cast<AvatarEntity>().Where(avatar => (avatar.avatar_name_id != string.Empty) && avatar.dimension != dim);
        return lists.ToList();
    }


    private static List<AvatarEntity> GetRecoveredAvatar()
    {
        // OIDs 1 to 1999 are probed one at a time. A failure on one id is swallowed so the rest
        // can still be read, and objects with an OID of 2000 or more are not collected.
        List<AvatarEntity> entities = new List<AvatarEntity>();
        
        for(int curIndex = 1;curIndex<2000;curIndex++){
            try{
                AvatarEntity founded = AvatarEntityManager.GetAvatarWithOID(curIndex);
                if(founded != null){
                    entities.Add(founded);
                }
            }
            catch(Exception ex){
            }
        }
        
        // Floors are repaired before the table is rebuilt so that the rewritten objects carry the
        // corrected values.
        RebuildAvatarEntityConsistency(ref entities);
        RebuildAvatarTable(entities);
        return entities;
    }
    
    private static void RebuildAvatarTable(List<AvatarEntity> list)
    {
        Siaqodb instance = DatabaseFactory.GetInstance();
        // All stored AvatarEntity objects are removed here, so between this drop and the commit in
        // SaveEntities the list passed in holds the only copy of the data.
        instance.DropType<AvatarEntity>();
        
        SaveEntities(list);
    }

    private static void RebuildAvatarEntityConsistency(ref List<AvatarEntity> list)
    {
        if(list == null){
            return;
        }

        // Floor sequences come back as strings, so the int floor fields are compared through
        // ToString.
        List<string> residentList = FloorEntityManager.GetResidentialFloorSeq();

        for(int curIndex = 0;curIndex < list.Count;curIndex++){
            // An avatar whose home floor is not a residential floor moves to the first floor with
            // room, or to 0 when none has room. Example: resident list {"3","5"} and an avatar on
            // floor 4 moves to 3 if fewer than 5 avatars live there.
            if(residentList.Contains(list[curIndex].residential_floor.ToString()) == false){
                // Vacancy is recounted for each move because the list already holds the floors
                // changed in earlier iterations.
                int vacantFloor = GetVacantResidenceFloor(residentList, list);
                list[curIndex].residential_floor = vacantFloor;
            }
            // A work floor that is a residential floor is cleared to 0, the value GetJoblessCount
            // treats as having no job.
            if(residentList.Contains(list[curIndex].work_floor.ToString()) == true){
                list[curIndex].work_floor = 0;
            }
        }
        
        int minFloor = 0;
        List<FloorEntity> entityList = FloorEntityManager.GetEntities(minFloor);
        for(int index = 0;index < entityList.Count;index++){
            List<AvatarEntity> floorList = null;
            int localIndex = 0;
            // floor_type 1 is handled as residential, every other type as commercial. On a
            // residential floor only avatars with work_floor 0 are numbered, from 0 in their
            // existing localOrderInFloor order.
            if(entityList[index].floor_type == 1){
                floorList = GetResidentialEntitiesFromParam(list,entityList[index].floor_seq);
                for(int avatarIndex = 0;avatarIndex < floorList.Count;avatarIndex++){
                    if(floorList[avatarIndex].work_floor == 0) {
                        floorList[avatarIndex].localOrderInFloor = localIndex++;
                        for(int refIndex = 0;refIndex < list.Count;refIndex++){
                            // Copies the renumbered entry back to the slot with the same OID;
                            // setting refIndex to list.Count ends the search after the first
                            // match.
                            if(floorList[avatarIndex].OID == list[refIndex].OID){
                                list[refIndex] = floorList[avatarIndex];
                                refIndex = list.Count;
                            }
                        }
                    }
                }
            }
            else{
                // On other floors every avatar working there is numbered from 0, in list order.
                floorList = GetCommercialEntitiesFromParam(list,entityList[index].floor_seq);
                for(int avatarIndex = 0;avatarIndex < floorList.Count;avatarIndex++){
                    floorList[avatarIndex].localOrderInFloor = localIndex++;
                    for(int refIndex = 0;refIndex < list.Count;refIndex++){
                        if(floorList[avatarIndex].OID == list[refIndex].OID){
                            list[refIndex] = floorList[avatarIndex];
                            refIndex = list.Count;
                        }
                    }
                }
            }
        }
    }

    private static int GetVacantResidenceFloor(List<string> residentList, List<AvatarEntity> list)
    {
        for(int listIndex = 0;listIndex < residentList.Count;listIndex++){
            // Int32.Parse throws if a floor sequence is not numeric.
            int curCount                = Int32.Parse(residentList[listIndex]);            
            IEnumerable<string> lists   = from avatar in list.Cast<AvatarEntity>() where (avatar.residential_floor == curCount) select avatar.avatar_name_id;
            List<string> checkList      = lists.ToList();
            // The first floor, in resident-list order, with fewer than 5 avatars wins. Example:
            // counts 5 then 3 give the second floor; if every floor has 5 or more, the method
            // returns 0.
            if(checkList.Count < 5 ){
                return curCount;
            }
        }
        return 0;
    }

    private static AvatarEntity GetAvatarWithOID(int oid)
    {
        Siaqodb instance = DatabaseFactory.GetInstance();
        ISqoQuery<AvatarEntity> sqo = instance.Cast<AvatarEntity>().Where(avatar => avatar.OID == oid);
        // Returns null when no object has that OID.
        return sqo.FirstOrDefault();
    }

    /// <summary>
    /// 空エンティティ取得
    /// </summary>			
    public static AvatarEntity GetEmptyEntity(int dim)
    {
        Siaqodb instance = DatabaseFactory.GetInstance();
        // Returns the first unused slot of the dimension, or null when there is none.
        ISqoQuery<AvatarEntity> sqo = instance.Cast<AvatarEntity>().Where(avatar => (avatar.avatar_name_id == string.Empty) && (avatar.dimension == dim));
        return sqo.FirstOrDefault();
    }

    /// <summary>
    /// エンティティ数取得
    /// </summary>	
    public static List<string> GetEntitiesCount()
    {
        Siaqodb instance = DatabaseFactory.GetInstance();
        // Returns the ids, empty slots included, across all dimensions; the caller counts them.
        IEnumerable<string> lists = instance.Cast<AvatarEntity>().Select(avatar => avatar.avatar_name_id);
        return lists.ToList();
    }

    /// <summary>
    /// エンティティのリスト取得
    /// </summary>		
    public static List<AvatarEntity> GetEntities(int min, int max)
    {
        Siaqodb instance = DatabaseFactory.GetInstance();
        // Matches a home or work floor in the half-open range (min, max]. Example: with min 10 and
        // max 20, floor 20 matches here, while GetEntitiesForDown matches floor 10 and not 20.
        IEnumerable<AvatarEntity> lists = instance.Cast<AvatarEntity>().Where(avatar => (( (avatar.residential_floor > min) && (avatar.residential_floor <= max) ) || (( avatar.work_floor > min) && (avatar.work_floor <= max))));
        return lists.ToList();
    }

    /// <summary>
    /// エンティティのリスト取得
    /// </summary>		
    public static List<AvatarEntity> GetEntitiesForDown(int min, int max)
    {
        Siaqodb instance = DatabaseFactory.GetInstance();
        IEnumerable<AvatarEntity> lists = instance.Cast<AvatarEntity>().Where(avatar => (( (avatar.residential_floor >= min) && (avatar.residential_floor < max) ) || (( avatar.work_floor >= min) && (avatar.work_floor < max))));
        return lists.ToList();
    }
    
    /// <summary>
    /// エンティティのリスト取得
    /// </summary>      
    public static List<AvatarEntity> GetFriendEntities(int dim)
    {
        Siaqodb instance = DatabaseFactory.GetFriendInstance();
        // No name filter, so empty slots in the friend database are returned too.
        IEnumerable<AvatarEntity> lists = instance.Cast<AvatarEntity>().Where(avatar => avatar.dimension == dim);
        return lists.ToList();
    }


    /// <summary>
    /// idの住居ファームを取得
    /// </summary>
    public static List<AvatarEntity> GetResidentialEntities(int targetFloor)
    {
        Siaqodb instance = DatabaseFactory.GetInstance();
        // Ordered by localOrderInFloor, the value RebuildAvatarEntityConsistency assigns.
        IEnumerable<AvatarEntity> lists = instance.Cast<AvatarEntity>().Where(avatar => avatar.residential_floor == targetFloor).OrderBy(avatar => avatar.localOrderInFloor);
        return lists.ToList();
    }
    
    /// <summary>
    /// idの住居ファームを取得
    /// </summary>
    private static List<AvatarEntity> GetResidentialEntitiesFromParam(List<AvatarEntity> list,int targetFloor)
    {
        // In-memory counterpart used during repair, with no dimension or name filter.
        IEnumerable<AvatarEntity> lists = list.Cast<AvatarEntity>().Where(avatar => avatar.residential_floor == targetFloor).OrderBy(avatar => avatar.localOrderInFloor);
        return lists.ToList();
    }

    /// <summary>
    /// idの就労ファームを取得
    /// </summary>			
    public static List<AvatarEntity> GetCommercialEntities(int targetFloor)
    {
        Siaqodb instance = DatabaseFactory.GetInstance();
        // Unlike the residential query, results are not ordered and not filtered by dimension.
        IEnumerable<AvatarEntity> lists = instance.Cast<AvatarEntity>().Where(avatar => avatar.work_floor == targetFloor);
        return lists.ToList();
    }
    
    /// <summary>
    /// idの就労ファームを取得
    /// </summary>           
    public static List<AvatarEntity> GetCommercialEntitiesFromParam(List<AvatarEntity> list,int targetFloor)
    {
        IEnumerable<AvatarEntity> lists = list.Cast<AvatarEntity>().Where(avatar => avatar.work_floor == targetFloor);
        return lists.ToList();
    }

    /// <summary>
    /// ツイッター用idの配列を取得
    /// </summary>
    public static List<string> GetTwitterIdList()
    {
        Siaqodb instance = DatabaseFactory.GetInstance();
        // Empty Twitter ids are skipped; all dimensions are included.
        IEnumerable<string> lists = instance.Cast<AvatarEntity>(). Where(avatar => avatar.twitter_id != string.Empty).Select(avatar => avatar.twitter_id);
        return lists.ToList();
    }


    /// <summary>
    /// FB用idの配列を取得
    /// </summary>
    public static List<string> GetFacebookIdList()
    {
        Siaqodb instance = DatabaseFactory.GetInstance();
        IEnumerable<string> lists = instance.Cast<AvatarEntity>().Where(avatar => avatar.facebook_id != string.Empty).Select(avatar => avatar.facebook_id);
        return lists.ToList();
    }

    /// <summary>
    /// ユニークIDの配列を取得
    /// </summary>
    public static List<string> GetUniqueIdList()
    {
        Siaqodb instance = DatabaseFactory.GetInstance();
        // Empty slot ids are included, and all dimensions.
        IEnumerable<string> lists = instance.Cast<AvatarEntity>().Select(avatar => avatar.avatar_name_id);
        return lists.ToList();
    }

    /// <summary>
    /// エンティティ取得
    /// </summary>	
    public static AvatarEntity GetEntity(string avatar_name_id,int dim)
    {
        Siaqodb instance = DatabaseFactory.GetInstance();
        ISqoQuery<AvatarEntity> sqo = instance.Cast<AvatarEntity>().Where(avatar => (avatar.avatar_name_id == avatar_name_id) && (avatar.dimension == dim));
        // Returns null when no avatar with that id exists in the dimension.
        return sqo.FirstOrDefault();
    }

    

    public static List<AvatarEntity> GetCoworkAvatarList()
    {
        Siaqodb instance = DatabaseFactory.GetInstance();
        // Selects avatars by the "COWORK_" prefix of their id, across all dimensions.
        IEnumerable<AvatarEntity> lists = instance.Cast<AvatarEntity>().Where(avatar => avatar.avatar_name_id.StartsWith("COWORK_"));
        return lists.ToList();
    }

    public static void SaveEntity(AvatarEntity avatar,ref bool insertionFail)
    {
        Siaqodb instance    = DatabaseFactory.GetInstance();
        Transaction t = instance.BeginTransaction();
        try{
            instance.StoreObject(avatar,t);
            t.Commit();
        }
        catch(Exception e){
            // The exception is swallowed and reported only through the flag, which is never set
            // back to false, so the caller must pass in false.
            insertionFail   = true;
        }
    }

    public static void SaveEntities(List<AvatarEntity> avatarEntities)
    {
        Siaqodb instance    = DatabaseFactory.GetInstance();
        Transaction t       = instance.BeginTransaction();
        
        // Every object is stored in one transaction; there is no catch, so an exception before
        // Commit propagates to the caller.
        for(int curIndex = 0;curIndex < avatarEntities.Count;curIndex++){
            instance.StoreObject(avatarEntities[curIndex],t);
        }
        
        t.Commit();
    }
    
    public static void SaveEntityWithoutCommit(AvatarEntity avatar)
    {
        Siaqodb instance    = DatabaseFactory.GetInstance();
        // Stores without a transaction object.
        instance.StoreObject(avatar);
    }
    
    public static void SaveEntityHomeOnly(AvatarEntity avatar)
    {
        Siaqodb instance    = DatabaseFactory.GetInstance();
        // Only residential_floor is written; other changes on the object are not persisted by this
        // call.
        instance.StoreObjectPartially(avatar,"residential_floor");
    }

    public static void SaveEntityWorkOnly(AvatarEntity avatar)
    {
        Siaqodb instance    = DatabaseFactory.GetInstance();
        // Only work_floor is written; other changes on the object are not persisted by this call.
        instance.StoreObjectPartially(avatar,"work_floor");
    }

    public static List<AvatarEntity> GetWorkers(int targetFloor,int dim)
    {
        Siaqodb instance = DatabaseFactory.GetInstance();
        // Leaves out empty slots and avatars of other dimensions.
        IEnumerable<AvatarEntity> lists = instance.Cast<AvatarEntity>().Where(avatar => ((avatar.work_floor == targetFloor)&&(avatar.avatar_name_id != string.Empty))&&(avatar.dimension == dim));
        return lists.ToList();
    }

    public static List<AvatarEntity> GetResidents(int targetFloor,int dim)
    {
        Siaqodb instance = DatabaseFactory.GetInstance();
        IEnumerable<AvatarEntity> lists = instance.Cast<AvatarEntity>().Where(avatar => ((avatar.residential_floor == targetFloor)&&(avatar.avatar_name_id != string.Empty))&&(avatar.dimension == dim));
        return lists.ToList();
    }
    /// <summary>
    /// idの住居ファームを取得
    /// </summary>
    public static List<AvatarEntity> GetFriendResidents(int targetFloor)
    {
        Siaqodb instance = DatabaseFactory.GetFriendInstance();
        // No dimension or name filter, unlike GetResidents.
        IEnumerable<AvatarEntity> lists = instance.Cast<AvatarEntity>().Where(avatar => avatar.residential_floor == targetFloor);
        return lists.ToList();
    }

    public static List<string> GetJoblessCount()
    {
        Siaqodb instance = DatabaseFactory.GetInstance();
        // Returns the ids of avatars with work_floor 0 across all dimensions, empty slots
        // included; the caller counts them.
        IEnumerable<string> lists = instance.Cast<AvatarEntity>().Where(avatar => avatar.work_floor == 0).Select(avatar => avatar.avatar_name_id);
        return lists.ToList();
    }
}
}
