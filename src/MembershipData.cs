/*
 * JSON shapes for buying a membership. They cover the fee options, the order reply carrying a
 * payment QR URL and status query URLs, and the order status reply whose TransResult carries the
 * new expiry.
 */
using System.Collections.Generic;

/// <summary>
/// 会员购买：价格配置
/// </summary>
public class GetUpgradeFeeConfsReponseData
{
    public int ID;
    public string Title;
    public string TitleImageUrl;
    public int PeriodType;
    public double Price;
}

public class GetUpgradeFeeConfsReponseResultData : defaultData
{
    public List<GetUpgradeFeeConfsReponseData> Result;
}

/// <summary>
/// 会员购买：支付二维码与订单状态查询地址
/// </summary>
public class MemberShipGetQCUrlReponseData
{
    public string QCUrl;
    public string ProcessQueryUrl;
    public string ProcessManualQueryUrl;
}

public class MemberShipGetQCUrlReponseResultData : defaultData
{
    public MemberShipGetQCUrlReponseData Result;
}

public class QCTransResultData
{
    /// <summary>
    /// The expiry is kept as the server's string and is not parsed here.
    /// </summary>
    public string MemberShipExpriedOn;
}

/// <summary>
/// 订单状态：0 等待支付，1 支付完成，2 支付失败，3 不支持的支付类型，4 不支持撤销，5 请求有错误
/// </summary>
public class QCReponseData
{
    public int Status;
    public string StatusDescription;
    public QCTransResultData TransResult;
}

public class QCReponseResultData
{
    public bool IsSuccess;
    public QCReponseData JsonResult;
}
