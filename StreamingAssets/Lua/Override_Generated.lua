-- Generated scripts are skipped when the folder is loaded.
table.insert(LoadedScripts, "Generated")
