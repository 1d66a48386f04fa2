-- On-disk scripts run after LuaMain, FirstPass first; they may add to or override its globals.
LoadedScripts = { "FirstPass" }
