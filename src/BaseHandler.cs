/*
 * Abstract packet handler base: the constructor stores the application, then calls
 * initServerHandler, where subclasses register listeners via registerServerListener.
 */
using System;
using GameFramework;

public abstract class BaseHandler
{
    protected NetGameApplication gameApplication;
    public BaseHandler(NetGameApplication gameApplication)
    {
        this.gameApplication = gameApplication;
        initServerHandler();
    }
    protected void registerServerListener(PacketID id, Type type, SwdServerService.ReceivedDataDelegate handler)
    {
        gameApplication.serverSevice.registerListener(id, type, handler);
    }
    protected abstract void initServerHandler();
}
