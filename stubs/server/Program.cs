// Stand-in for the factory's web API: starts it on http://127.0.0.1:5080 (or --urls) with the seed state of data.json.
ZenleRio.Server.Api.Build(args).Run();
