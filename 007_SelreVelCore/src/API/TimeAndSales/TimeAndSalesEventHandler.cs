namespace SelreVel.Core.API.TimeAndSales
{
    public delegate void TimeAndSalesEventHandler(object sender, TimeAndSalesEventArgs e);
}
