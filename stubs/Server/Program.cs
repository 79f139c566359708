// Stands in for the shop's server process: starts the in-memory shop described in ShopServer.
using PelmeLin.Server;

ShopServer.Build(args).Run();
