<?xml version="1.0" encoding="UTF-8"?>
<tileset version="1.10" tiledversion="1.10.2" name="Town_Objects" tilewidth="16" tileheight="32" tilecount="2" columns="0">
 <grid orientation="orthogonal" width="1" height="1"/>
 <tile id="0">
  <image source="Tree.png" width="16" height="32"/>
 </tile>
 <tile id="1">
  <image source="Crate.png" width="16" height="16"/>
 </tile>
</tileset>
