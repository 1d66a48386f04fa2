-- Relies on FirstPass having run before it.
table.insert(LoadedScripts, "Override")
print("Lua scripts loaded: " .. table.concat(LoadedScripts, ", "))
