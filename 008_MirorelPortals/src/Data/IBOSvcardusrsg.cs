/*
 * Declares data-access contracts for svcard, device, ota_profile, trade and user records. Each
 * contract extends IDisposable and IDataMaintainer, and each pairs a condition-based Get that
 * returns an array with Add and Update calls that take one record and report success as a bool.
 * All but the svcard contract also declare AddRange and Remove. Because each contract extends
 * IDisposable, callers are expected to dispose an implementation, for example with a using block.
 */
using System;
using Mirorel.Enterprise.Data;
using Mirorel.Portals.SearchCondition;

namespace Mirorel.Portals.Data
{
	/// <summary>智能卡和有效期类的接口,当前值:10.63.0.0(0)</summary>
	public interface ISvcardMaintainer : IDisposable, Mirorel.Sql.IDataMaintainer
	{		

        /// <summary>
        /// The svcard contract offers only Get, Add and Update, with no Remove or batch insert, so
        /// records of this type cannot be deleted through it.
        /// </summary>
        svcard[] Get(SvcardCondition condition);
		
        /// <summary>新建一个svcard记录</summary>
        /// <param name="data">包含sno的一个svcard</param>
        /// <returns>成功返回true，失败返回false</returns>
        bool Add(svcard data);

        /// <summary>更新指定Sno的一条记录，只处理非空字段。主要用于下载密钥成功时（或留作他用），更新标志和结果</summary>
        /// <param name="data">包含sno的一个svcard</param>
        /// <returns>成功返回true，失败返回false</returns>
        bool Update(svcard data);
	}

    /// <summary>智能卡和有效期类的接口,当前值:10.63.0.0(0)</summary>
    public interface IdeviceMaintainer : IDisposable, Mirorel.Sql.IDataMaintainer
    {
        /// <summary>
        /// Returns the devices matching the condition as an array, so even a single lookup comes
        /// back as an array.
        /// </summary>
        device[] Get(DeviceCondition condition);

        /// <summary>新建一个device记录</summary>
        /// <param name="data">包含sno的一个device</param>
        /// <returns>成功返回true，失败返回false</returns>
        bool Add(device data);

        /// <summary>
        /// Batch counterpart of Add, returning one bool for the whole array rather than a result
        /// per record.
        /// </summary>
        bool AddRange(device[] data);

        /// <summary>更新指定Sno的一条记录，只处理非空字段。主要用于下载密钥成功时（或留作他用），更新标志和结果</summary>
        /// <param name="data">包含sno的一个device</param>
        /// <returns>成功返回true，失败返回false</returns>
        bool Update(device data);

        /// <summary>根据sno删除已经存在的device</summary>
        /// <param name="data">包含sno的一个device</param>
        /// <returns>成功返回true，失败返回false</returns>
        bool Remove(device data);

        /// <summary>将制定记录的指定字段集体赋值为NULL</summary>
        /// <param name="sno"> 指定的sno的值</param>
        /// <param name="fields"> 需要设置为null的字段名，限于多值字段，和距离公里数,不允许包含sno字段</param>
        /// <returns>成功返回true，失败返回false</returns>
        bool SetFieldsNull(string sno,string[] fields);
    }

    /// <summary>ota包接口</summary>
    public interface Iota_profileMaintainer : IDisposable, Mirorel.Sql.IDataMaintainer
    {
        /// <summary>
        /// Same Get, Add, AddRange, Update and Remove shape as the device contract, without
        /// SetFieldsNull.
        /// </summary>
        ota_profile[] Get(OtaProfileCondition condition);
        bool Add(ota_profile data);
        bool AddRange(ota_profile[] data);
        bool Update(ota_profile data);
        bool Remove(ota_profile data);
    }

    /// <summary>软件授权交易信息类的接口,当前Version值：10.63.0.0</summary>
    public interface ItradeMaintainer : IDisposable, Mirorel.Sql.IDataMaintainer
    {
        trade[] Get(TradeSearchCondition condition);

        /// <summary>新建一个trade记录</summary>
        /// <param name="data">包含trdno的一个trade</param>
        /// <returns>成功返回true，失败返回false</returns>
        bool Add(trade data);
        /// <summary>
        /// Reports one bool for the whole trade array.
        /// </summary>
        bool AddRange(trade[] data);
        /// <summary>更新指定Trdno的一条记录，只处理非空字段。交易占用时候设置UserName 和俩次完成时间，交易完成之后设置UserName为NULL,Userbuf设置为NULL，设置交易反馈</summary>
        /// <param name="data">包含trdno的一个trade</param>
        /// <returns>成功返回true，失败返回false</returns>
        bool Update(trade data);

        /// <summary>根据Trdno删除已经存在的trade</summary>
        /// <param name="data">包含trdno的一个trade</param>
        /// <returns>成功返回true，失败返回false</returns>
        bool Remove(trade data);

    }


    /// <summary>用户基本信息类的接口,当前值:9.63.0.0(0)</summary>
    public interface IuserMaintainer : IDisposable, Mirorel.Sql.IDataMaintainer
    {
        user[] Get(UserCondition condition);

        /// <summary>新建一个User记录</summary>
        /// <param name="data">包含Uname的一个user</param>
        /// <returns>成功返回true，失败返回false</returns>
        bool Add(user data);

        bool AddRange(user[] data);
        /// <summary>更新指定Uname的一条记录，只处理非空字段。</summary>
        /// <param name="data">包含Uname的一个user</param>
        /// <returns>成功返回true，失败返回false</returns>
        bool Update(user data);
        /// <summary>根据Uname删除已经存在的User（相当于注销操作）</summary>
        /// <param name="data">包含Uname的一个user</param>
        /// <returns>成功返回true，失败返回false</returns>
        bool Remove(user data);
        /// <summary>
        /// Takes a whole user and returns a bool like Add and Update; which fields it reads is left
        /// to the implementation.
        /// </summary>
        bool Activate(user data);

        /// <summary>
        /// Overload of Get with an extra org_id string; a call with only a condition binds to the
        /// one-argument form above.
        /// </summary>
        user[] Get(UserCondition condition, string org_id);
    }
}
