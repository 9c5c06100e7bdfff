// Stands for the Android billing plugin's result and templates (BillingResult, GooglePurchaseTemplate,
// GoogleProductTemplate): plain data as the store reports it.
public class BillingResult
{
    public readonly int Response;
    public readonly string Message;
    public readonly GooglePurchaseTemplate Purchase;

    public BillingResult(int response, string message, GooglePurchaseTemplate purchase)
    {
        Response = response;
        Message = message;
        Purchase = purchase;
    }

    public bool IsSuccess
    {
        get { return Response == 0; }
    }
}

public class GooglePurchaseTemplate
{
    public string SKU;
    public string OrderId;
    public string Token;
    public string OriginalJson;
    public string Signature;
}

public class GoogleProductTemplate
{
    public string SKU;
    public float Price;
    public long PriceAmountMicros;
    public string PriceCurrencyCode;
}
