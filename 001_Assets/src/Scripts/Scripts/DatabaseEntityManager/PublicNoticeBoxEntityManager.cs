using UnityEngine;

using Sqo;
using Sqo.Transactions;
using GameTables;


namespace CrazyTowerDatabase
{
    /// <summary>
    /// 데이타베이스 공지 상자 클래스 관리자
    /// </summary>
    public class PublicNoticeBoxEntityManager
    {
        /// <summary>
        /// 공지 Id로 공지 상자 엔티티를 얻는다.
        /// </summary>
        public static GameTables.PublicNoticeBoxEntity GetEntity(string noticeId)
        {
            Siaqodb siaqodb = DatabaseFactory.GetInstance();
            var ret
                = from pnbEntity in siaqodb.Cast<GameTables.PublicNoticeBoxEntity>()
                  where pnbEntity.notice_id == noticeId
                  select pnbEntity;
            return ret.FirstOrDefault();
        }
        /// <summary>
        /// 공지 상자 엔티티를 저장한다.
        /// </summary>
        public static void SaveEntity(GameTables.PublicNoticeBoxEntity pnbEntity)
        {
            Siaqodb siaqodb = DatabaseFactory.GetInstance();
            Transaction tr = siaqodb.BeginTransaction();
            // 저장
            siaqodb.StoreObject(pnbEntity, tr);
            tr.Commit();
        }
    }
}
