/*
 * Signs in to a sync client with credentials read from UserConfig, then either fetches B2B orders
 * or sends an order status update through that client. Each public method creates and disposes its
 * own client and cancellation source, so the two calls share no connection state. Authentication
 * must succeed before the order call is made. Both methods log and swallow authentication errors
 * and signal failure by a sentinel: null for the fetch and -1 for the update.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using commerce.Infrastructure;
using commerce.Infrastructure.IoC;
using commerce.Services.Messages;
using commerce.Services.Platform;
using commerce.Services.Platform.Device;
using commerce.Util;

namespace commerce
{
    static public class B2BService
    {
        static public async Task<B2BPedido> GetOrders()
        {
            using (var resolver = new A.SyncClient())
            {
                //Cancellation
                var tokenSource = new CancellationTokenSource();

                //Get the configuration
                try
                {
                    var login = UserConfig.Instance.getString(aka.bje.ED());
                    var password = UserConfig.Instance.getString(aka.bje.Ed());
                    var schema = UserConfig.Instance.getString(aka.bje.Ef());

                    var result = await resolver.AuthenticateAsync(login, password, schema, 3, tokenSource.Token);
                    Log.AppendLog("UpdateSchemaAsync " + result, "LogCommerce", "B2BService", 28);

                    if (!result)
                        return null;
                }
                catch (Exception e)
                {
                    Log.AppendError(e, "LogCommerce", "B2BService", 36);
                    return null;
                }

                // This call sits outside the try, so an exception it throws is not logged here and
                // reaches the caller.
                return await resolver.GetB2BOrderAsync(tokenSource.Token);
            }
        }

        static public async Task<int> UpdateOrderStatus(Guid Pedido, long Status, long SincID,string Obs)
        {
            using (var resolver = new A.SyncClient())
            {
                //Cancellation
                var tokenSource = new CancellationTokenSource();

                //Get the configuration
                try
                {
                    var login = UserConfig.Instance.getString(aka.bje.ED());
                    var password = UserConfig.Instance.getString(aka.bje.Ed());
                    var schema = UserConfig.Instance.getString(aka.bje.Ef());

                    var result = await resolver.AuthenticateAsync(login, password, schema, 3, tokenSource.Token);
                    Log.AppendLog("UpdateSchemaAsync " + result, "LogCommerce", "B2BService", 67);

                    // -1 is the failure value for both a rejected login and an exception, so the
                    // caller cannot tell them apart from the return value alone.
                    if (!result)
                        return -1;
                }
                catch (Exception e)
                {
                    Log.AppendError(e, "LogCommerce", "B2BService", 75);
                    return -1;
                }

                var device = Resolver.Resolve<IDevice>();
                // The status record pairs the caller's order id, status and sync id with this
                // device's Id and the stored KMSUSER_ID_ALT setting.
                var ord = new B2bOrderStatus()
                {
                    ID = Pedido,
                    STATUS = Status,
                    SINCID = SincID,
                    KMSSERIALNUMBER = device.Id,
                    KMSUSERINFO = UserConfig.Instance.getString("KMSUSER_ID_ALT"),
                    OBS = Obs
                };
                return await resolver.SendB2BOrderStatusAsync(ord, tokenSource.Token);
            }
        }
    }
}
