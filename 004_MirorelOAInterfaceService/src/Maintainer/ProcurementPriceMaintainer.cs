/*
 * Turns one procurement price workflow into ProcurementPriceOrder records and writes price and
 * master data into the uf_ tables. GetInfo reads the formtable_main_111 row by request id and
 * fills the applicant name. It then maps each formtable_main_111_dt1 row into an order, resolving
 * select values through workflow_selectitem and browse ids through FNumber lookups. Any missing
 * required field stops it with an exception. UpdItemLastPrice writes those orders' prices into
 * uf_ICItemCore, and the AddorUpd methods each upsert one row keyed on FItemID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dapper;
using System.Data.SqlClient;
using System.Data.Common;
using System.Data;
using Mirorel.OA.InterfaceService.Models;
using System.Web;

namespace Mirorel.OA.InterfaceService.Maintainer
{
    public class ProcurementPriceMaintainer
    {
        /// <summary>
        /// Typed as SqlConnection and set once in the constructor; every query in this class shares
        /// it.
        /// </summary>
        private SqlConnection conn { get; set; }

        public ProcurementPriceMaintainer()
        {
            if (conn == null) conn = DbBase.ecology;
        }

        public void OpenConn()
        {
            if (conn.State == ConnectionState.Closed)
                conn.Open();
        }
        public void CloseConn()
        {
            if (conn.State == ConnectionState.Open)
                conn.Close();
        }

        /// <summary>
        /// Fills workflow.main and workflow.detail as a side effect and returns one order per
        /// detail row; an unknown request id leaves main null and returns an empty array.
        /// </summary>
        public ProcurementPriceOrder[] GetInfo(ProcurementPriceWorkflow workflow)
        {
            List<ProcurementPriceOrder> list = new List<ProcurementPriceOrder>();
            try
            {
                // The connection stays open across all the lookups below, and finally closes it
                // whether the mapping succeeds or throws.
                OpenConn();
                // top 1 keeps a single row even if a request id appears more than once.
                string sql = "select top 1 * from formtable_main_111 where requestId=@requestId";
                workflow.main =  conn.QueryFirstOrDefault<ProcurementPriceMainTable>(sql, new
                {
                    requestId = workflow.requestid
                });

                if (workflow.main != null)
                {
                    // When sqr is null, sqr_name keeps whatever the main query mapped, and every
                    // order copies that value.
                    if (workflow.main.sqr != null)
                    {
                        string sqrsql = "select lastname from HrmResource where id=@sqr";
                        workflow.main.sqr_name = conn.ExecuteScalar<string>(sqrsql, new
                        {
                            sqr = workflow.main.sqr.Value
                        });
                    }
                    // The supplier code is resolved once, before the detail loop, and shared by
                    // every order.
                    if (workflow.main.gysdm_id == null) { throw new Exception("供应商ID为null"); }
                    string gysbm = GetBrowseFNumber("uf_supplier", workflow.main.gysdm_id.Value);
                    string detailsql = "select * from formtable_main_111_dt1 where mainid=@mainid";
                    // buffered: true loads all detail rows before the loop, so the nested
                    // GetSelectText and GetBrowseFNumber commands can run on the same connection
                    // while iterating.
                    workflow.detail =  conn.Query<ProcurementPriceDetailTable>(detailsql, new
                    {
                        mainid = workflow.main.id
                    }, buffered: true);
                    foreach (var item in workflow.detail)
                    {
                        ProcurementPriceOrder model = new ProcurementPriceOrder();
                        // The flow number and the remarks are HTML-encoded; all other strings are
                        // copied as returned.
                        model.flow = HttpUtility.HtmlEncode( workflow.main.sgdh);
                        model.supplier_code = gysbm;
                        model.FStartQty = item.f_start_qty;
                        model.FEndQty = item.f_end_qty;

                        // A null result here aborts the whole call, so one bad row discards every
                        // order built so far.
                        model.lastprice =  WebUtils.ToDecimal(item.sadas2);
                        if (!model.lastprice.HasValue) throw new Exception("原单价(含税)输入不合法");
                        model.currentprice = WebUtils.ToDecimal(item.sadas3);
                        if (!model.currentprice.HasValue) throw new Exception("新单价(含税)输入不合法");
                        // effectivedate is not checked and can stay null.
                        model.effectivedate =  WebUtils.ToDateTime(item.xjgsxrq);

                        if (!item.jgdw1.HasValue) throw new Exception("价格单位未选择");
                        // Each select column is looked up with its own fixed field id; a value
                        // with no workflow_selectitem entry gives a null name rather than an
                        // exception.
                        model.unit_name = GetSelectText(8791, item.jgdw1.Value);

                        if (!item.bb1.HasValue) throw new Exception("币别未选择");
                        model.cry_name = GetSelectText(8790, item.bb1.Value);
                        if (!item.djlx.HasValue) throw new Exception("单价类型未选择");
                        model.price_type = GetSelectText(9653, item.djlx.Value);

                        if (!item.wldm_id.HasValue) throw new Exception("物料代码ID为null");
                        // matecode is the uf_ICItemCore FNumber, which UpdItemLastPrice later uses
                        // as the key for updating that row.
                        model.matecode = GetBrowseFNumber("uf_ICItemCore", item.wldm_id.Value);

                        model.sqr_name = workflow.main.sqr_name;
                        model.remarks = HttpUtility.HtmlEncode(item.sadas7);
                        list.Add(model);
                    }
                }
            }
            catch(Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConn();
            }

            return list.ToArray();
        }

        /// <summary>
        /// Returns the selectname for this field and stored value, or null when no entry matches.
        /// </summary>
        private string GetSelectText(int fieldid, int value)
        {
            string sql = "select selectname from workflow_selectitem where fieldid=@fieldid and selectvalue=@value";
            var text = conn.ExecuteScalar<string>(sql, new
            {
                fieldid,
                value
            });

            return text;
        }
        private string GetBrowseFNumber(string table, int id)
        {
            // The table name is formatted into the SQL text because only values can be parameters;
            // GetInfo passes uf_supplier or uf_ICItemCore.
            string sql = string.Format("select FNumber from {0} where id=@id", table);
            var text = conn.ExecuteScalar<string>(sql, new
            {
                id
            });
            return text;
        }

        /// <summary>
        /// Sets PCS_LastPrice to currentprice and FCurrencyName to cry_name on the uf_ICItemCore
        /// rows whose FNumber equals each order's matecode. An order that matches no row changes
        /// nothing and raises no error.
        /// </summary>
        public void UpdItemLastPrice(ProcurementPriceOrder[] list)
        {
            OpenConn();
            string sql = "update uf_ICItemCore set PCS_LastPrice=@price,FCurrencyName=@FCurrencyName where FNumber=@FNumber";
            try
            {
                // Statements run one at a time with no transaction, so a failure midway keeps the
                // updates already made.
                foreach (var item in list)
                {
                    conn.Execute(sql, new
                    {
                        price = item.currentprice,
                        FNumber = item.matecode,
                        FCurrencyName = item.cry_name
                    });
                }
            }
            catch(Exception ex)
            {
                throw ex;
            }
            finally
            {
                CloseConn();
            }
        }

        /// <summary>
        /// 添加/更新简道云供应商数据
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool AddorUpdSupplier(uf_supplier model)
        {
            // One batch either updates the row with this FItemID or inserts it; Dapper binds each
            // @ name to the model property of the same name. A null FItemID never satisfies the
            // EXISTS test, so it always inserts.
            StringBuilder sbr = new StringBuilder();
            sbr.Append("IF EXISTS(select * from 	uf_supplier where FItemID=@FItemID) ");
            sbr.Append("begin ");
            sbr.Append("update uf_supplier set FNumber=@FNumber,FName=@FName,FSetID=@FSetID where FItemID=@FItemID; ");
            sbr.Append("end else begin ");
            sbr.Append("insert into uf_supplier(FItemID,FNumber,FName,FSetID) values(@FItemID,@FNumber,@FName,@FSetID); ");
            sbr.Append("end ");
            var result = conn.Execute(sbr.ToString(), model);
            // True whenever the update or the insert touched a row; the EXISTS query does not
            // count toward the result.
            return result > 0;
        }
        /// <summary>
        /// 添加/更新简道云物料核心数据对象
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool AddorUpdICItemCore(uf_ICItemCore model)
        {
            StringBuilder sbr = new StringBuilder();
            sbr.Append("IF EXISTS(select * from uf_ICItemCore where FItemID=@FItemID) ");
            sbr.Append("begin ");
            // PCS_LastPrice is a non-nullable decimal, so a model that never set it writes 0 over
            // the stored price; FCurrencyID and FCheckDate are not written.
            sbr.Append("update uf_ICItemCore set FNumber=@FNumber,FName=@FName,FModel=@FModel,PCS_LastPrice=@PCS_LastPrice,FCurrencyName=@FCurrencyName,FValueAddRate=@FValueAddRate where FItemID=@FItemID; ");
            sbr.Append("end else begin ");
            sbr.Append("insert into uf_ICItemCore(FItemID,FNumber,FName,FModel,PCS_LastPrice,FCurrencyName,FValueAddRate) values(@FItemID,@FNumber,@FName,@FModel,@PCS_LastPrice,@FCurrencyName,@FValueAddRate); ");
            sbr.Append("end ");
            var result = conn.Execute(sbr.ToString(), model);
            return result > 0;
        }
        /// <summary>
        /// 添加/更新简道云采购价格调整结算方式数据
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool AddorUpdSettle(uf_settle model)
        {
            StringBuilder sbr = new StringBuilder();
            sbr.Append("IF EXISTS(select * from uf_settle where FItemID=@FItemID) ");
            sbr.Append("begin ");
            sbr.Append("update uf_settle set FNumber=@FNumber,FName=@FName where FItemID=@FItemID; ");
            // On update, suppliers whose FSetID equals this FItemID are pointed at the existing
            // uf_settle id; top 1 picks a single id if FItemID repeats.
            sbr.Append("update uf_supplier set uf_settle_id=(select top 1 id from uf_settle where FItemID=@FItemID) where FSetID=@FItemID; ");
            sbr.Append("end else begin ");
            sbr.Append("insert into uf_settle(FItemID,FNumber,FName) values(@FItemID,@FNumber,@FName); ");
            // ident_current reads the table's latest identity value, which is used here as the id
            // of the row just inserted.
            sbr.Append("update uf_supplier set uf_settle_id=ident_current('uf_settle') where FSetID=@FItemID; ");
            sbr.Append("end ");
            var result = conn.Execute(sbr.ToString(), model);
            // The count sums the uf_settle write and the supplier relink, so this is true even
            // when no supplier has this FSetID.
            return result > 0;
        }
    }
}
