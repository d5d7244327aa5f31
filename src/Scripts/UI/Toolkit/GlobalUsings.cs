// IconTypes is nested in GameUI; this makes the bare name resolve everywhere.
global using static GameUI;
