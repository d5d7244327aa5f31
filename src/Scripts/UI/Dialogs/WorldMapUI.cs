/*
 * Shows a zoomable, scrollable mini map of the world and moves the main world view to a clicked
 * tile or a picked world object. Start builds three point-filtered layer textures and m_viewRect,
 * the visible part of the map in texel coordinates. Every zoom, scroll, drag and centering step
 * edits that rect and passes it through Clamp. OnGUI draws the layers through it and handles the
 * pickers, drag, buttons, wheel and clicks. Each way of closing calls OnDone if set and destroys
 * the game object.
 */
using System;
using System.Linq;
using UnityEngine;

public class WorldMapUI : UIDialog
{
	private const int ViewTileWidth = 12;
	private const int ViewTileHeight = 8;

	public Texture Background;
	public Texture MiniMap;
	public Texture MiniMapObjects;
	public Texture MiniMapParties;
	public float BackgroundWidth = 240;
	public float BackgroundHeight = 240;
	public int MiniMapWidth = 160;
	public int MiniMapHeight = 160;

	private ButtonInfo m_zoomIn;
	private ButtonInfo m_zoomOut;
	private ButtonInfo m_scrollUp;
	private ButtonInfo m_scrollDown;
	private ButtonInfo m_scrollLeft;
	private ButtonInfo m_scrollRight;
	/// <summary>
	/// Y grows upward against tile Y, and one tile spans two texels across, as CenterView and the
	/// click conversion assume.
	/// </summary>
	private Rect m_viewRect;

	public Vector2 TownButtonPos;
	private WorldObjectButton m_townButton;

	public Vector2 DungeonButtonPos;
	private WorldObjectButton m_dungeonButton;

	public Vector2 MiscButtonPos;
	private WorldObjectButton m_miscButton;

	private bool m_dragging;
	private Vector2 m_dragPos;

	private void Start()
	{
		MiniMap = WorldUI.CreateMap(Game.World, true);
		MiniMap.filterMode = FilterMode.Point;
		MiniMap.wrapMode = TextureWrapMode.Clamp;

		MiniMapObjects = WorldUI.CreateObjectMap(Game.World);
		MiniMapObjects.filterMode = FilterMode.Point;
		MiniMapObjects.wrapMode = TextureWrapMode.Clamp;

		MiniMapParties = WorldUI.CreatePlayerMap(Game.World);
		MiniMapParties.filterMode = FilterMode.Point;
		MiniMapParties.wrapMode = TextureWrapMode.Clamp;

		// A full-size rect at the map's middle clamps to x = y = 0, showing the whole map before
		// zooming in.
		m_viewRect = new Rect(MiniMap.width / 2, MiniMap.height / 2, MiniMap.width, MiniMap.height);
		m_viewRect = Clamp(m_viewRect);
		// Zoom in until each texel covers at least two screen pixels, e.g. a 512-wide map in a
		// 160-wide panel goes 512, 256, 128, 64, ending at a ratio of 0.4.
		float size = m_viewRect.width / MiniMapWidth;
		while (size > 0.5f)
		{
			ZoomIn();
			size = m_viewRect.width / MiniMapWidth;
		}
		Vector2 tilepos = WorldUI.Instance.WorldToTile(WorldUI.Instance.View);
		CenterView(new Point((int)tilepos.x, (int)tilepos.y));

		m_scrollUp = GameUI.CreateButtonInfo("Scroll Up", IconTypes.ScrollUp);
		m_scrollUp.Options |= GameUI.ButtonOptions.FitIcon;
		m_scrollDown = GameUI.CreateButtonInfo("Scroll Down", IconTypes.ScrollDown);
		m_scrollDown.Options |= GameUI.ButtonOptions.FitIcon;
		m_scrollLeft = GameUI.CreateButtonInfo("Scroll Left", IconTypes.ScrollLeft);
		m_scrollLeft.Options |= GameUI.ButtonOptions.FitIcon;
		m_scrollRight = GameUI.CreateButtonInfo("Scroll Right", IconTypes.ScrollRight);
		m_scrollRight.Options |= GameUI.ButtonOptions.FitIcon;
		m_zoomIn = GameUI.CreateButtonInfo("Zoom In", IconTypes.Plus);
		m_zoomOut = GameUI.CreateButtonInfo("Zoom Out", IconTypes.Minus);

		// Pickers list only objects on visible tiles; misc takes what remains after excluding
		// monsters, towns, town proxies, treasure and dungeons.
		var townObjects = Game.World.Objects.Where(t => t is Town && Game.World.IsTileVisible(t.Position)).Select(t => t).ToList();
		m_townButton = new WorldObjectButton(townObjects);

		var dungeonObjects = Game.World.Objects.Where(o => o is DungeonWorldObject && Game.World.IsTileVisible(o.Position)).ToList();
		m_dungeonButton = new WorldObjectButton(dungeonObjects);

		var miscObjects = Game.World.Objects.Where(o => Game.World.IsTileVisible(o.Position) && !(o is MonsterWorldObject) && !(o is Town) && !(o is TownProxy) && !(o is TreasureWorldObject) && !(o is DungeonWorldObject)).ToList();
		m_miscButton = new WorldObjectButton(miscObjects);
	}

	/// <summary>
	/// Slides the rect inside the map without resizing it: far edge first, then near edge to zero,
	/// so a rect wider than the map starts at 0 and overhangs. E.g. map 512, x 300, width 256 gives
	/// x 256.
	/// </summary>
	private Rect Clamp(Rect origRect)
	{
		Rect rect = origRect;
		if (rect.xMax > MiniMap.width)
		{
			rect.x += MiniMap.width - rect.xMax;
		}
		if (rect.yMax > MiniMap.height)
		{
			rect.y += MiniMap.height - rect.yMax;
		}
		rect.x = Mathf.Max(0, rect.x);
		rect.y = Mathf.Max(0, rect.y);
		return rect;
	}

	/// <summary>
	/// Halves the view about its center: the corner moves in by a quarter of the old size, e.g.
	/// (0,0,256,256) becomes (64,64,128,128).
	/// </summary>
	void ZoomIn()
	{
		float scale = 1.0f / 2;
		Rect newRect = m_viewRect;
		newRect.width *= scale;
		newRect.height *= scale;
		newRect.x += newRect.width * scale;
		newRect.y += newRect.height * scale;
		m_viewRect = Clamp(newRect);
	}

	/// <summary>
	/// Doubles the view about its center, falling back to the whole map if either side would exceed
	/// it, so Clamp never gets an oversized rect.
	/// </summary>
	void ZoomOut()
	{
		float scale = 2;
		Rect newRect = m_viewRect;
		newRect.x -= newRect.width / scale;
		newRect.y -= newRect.height / scale;
		newRect.width *= scale;
		newRect.height *= scale;
		if (newRect.width > MiniMap.width || newRect.height > MiniMap.height)
		{
			newRect = new Rect(0, 0, MiniMap.width, MiniMap.height);
		}
		m_viewRect = Clamp(newRect);
	}

	/// <summary>
	/// Normalizes to 0-1 texture coordinates, whose bottom-left origin matches m_viewRect's upward
	/// y.
	/// </summary>
	Rect ViewToUv(Rect view)
	{
		return new Rect(view.x / MiniMap.width, view.y / MiniMap.height, view.width / MiniMap.width, view.height / MiniMap.height);
	}

	/// <summary>
	/// Tile X goes to texel 2*X and tile Y to MiniMap.height - Y; e.g. tile (50, 100), map height
	/// 512, view 64 gives x 68, y 380 before clamping.
	/// </summary>
	void CenterView(Point pos)
	{
		m_viewRect.x = 2 * pos.X - m_viewRect.width / 2;
		m_viewRect.y = MiniMap.height - pos.Y - m_viewRect.height / 2;
		m_viewRect = Clamp(m_viewRect);
	}

	private void OnGUI()
	{
		GameUI.Setup();
		
		// Changed recenters the mini map on the picked object; Selected moves the main view there
		// and closes. Destroy takes effect after the frame, so this pass still finishes.
		if (m_townButton.Selected != null)
		{
			var result = m_townButton.OnGUI(TownButtonPos.x, TownButtonPos.y);
			if (result == WorldObjectButton.ButtonState.Changed)
			{
				CenterView(m_townButton.Selected.Position);
			}
			else if (result == WorldObjectButton.ButtonState.Selected)
			{
				WorldUI.Instance.SetView(m_townButton.Selected.Position);
				if (OnDone != null)
				{
					OnDone();
				}
				Destroy(gameObject);
			}
		}

		if (m_dungeonButton.Selected != null)
		{
			var result = m_dungeonButton.OnGUI(DungeonButtonPos.x, DungeonButtonPos.y);
			if (result == WorldObjectButton.ButtonState.Changed)
			{
				CenterView(m_dungeonButton.Selected.Position);
			}
			else if (result == WorldObjectButton.ButtonState.Selected)
			{
				WorldUI.Instance.SetView(m_dungeonButton.Selected.Position);
				if (OnDone != null)
				{
					OnDone();
				}
				Destroy(gameObject);
			}
		}

		if (m_miscButton.Selected != null)
		{
			var result = m_miscButton.OnGUI(MiscButtonPos.x, MiscButtonPos.y);
			if (result == WorldObjectButton.ButtonState.Changed)
			{
				CenterView(m_miscButton.Selected.Position);
			}
			else if (result == WorldObjectButton.ButtonState.Selected)
			{
				WorldUI.Instance.SetView(m_miscButton.Selected.Position);
				if (OnDone != null)
				{
					OnDone();
				}
				Destroy(gameObject);
			}
		}

		Rect rect = GameUI.CenterRect(BackgroundWidth, BackgroundHeight);
		GUI.DrawTexture(rect, Background);

		Rect mapRect = GameUI.CenterRect(MiniMapWidth, MiniMapHeight);
		Rect uvRect = ViewToUv(m_viewRect);
		GUI.color = Color.white;
		GUI.DrawTextureWithTexCoords(mapRect, MiniMap, uvRect);
		GUI.DrawTextureWithTexCoords(mapRect, MiniMapObjects, uvRect, true);
		Color oldColor = GUI.color;
		// Square wave at 1.5 cycles per second: parties show for about 0.33 s, then hide for the
		// same time.
		float alpha = Mathf.Sin(Time.time * (2 * Mathf.PI) * 1.5f) >= 0 ? 1 : 0;
		alpha *= oldColor.a; // multiply by actual alpha to allow system control
		Color flash = new Color(oldColor.r, oldColor.g, oldColor.b, alpha);
		GUI.color = flash;
		GUI.DrawTextureWithTexCoords(mapRect, MiniMapParties, uvRect, true);
		GUI.color = Color.white;

		if (mapRect.Contains(GameUI.MousePosition))
		{
			if (Input.GetMouseButtonDown(1))
			{
				m_dragging = true;
				m_dragPos = GameUI.MousePosition - new Vector2(mapRect.x, mapRect.y);
			}
		}

		if (m_dragging)
		{
			if (Input.GetMouseButton(1))
			{
				Vector2 dragPos = GameUI.MousePosition - new Vector2(mapRect.x, mapRect.y);
				Vector2 delta = m_dragPos - dragPos;
				m_dragPos = dragPos;

				float dragScale = 4;

				// Mouse motion becomes texels by the view-to-panel ratio times dragScale, signed
				// so the map follows the mouse; e.g. view 64 in a 160 panel, moving 10 pixels
				// right gives deltax 4, and x drops by 16.
				float deltax = -(delta.x / mapRect.width) * m_viewRect.width;
				float deltay = (delta.y / mapRect.height) * m_viewRect.height;
				m_viewRect.x -= deltax * dragScale;
				m_viewRect.y -= deltay * dragScale;
				m_viewRect = Clamp(m_viewRect);
			}
			else
			{
				m_dragging = false;
			}
		}

		// One step is an eighth of the view width on both axes, e.g. 8 texels at width 64; each
		// scroll returns at once, skipping the remaining controls this pass.
		float scrollAmount = m_viewRect.width / ViewTileHeight;
		bool canScrollUp = m_viewRect.yMax < MiniMap.height;
		if (GameUI.Button(mapRect.x + (mapRect.width - GameUI.ButtonWidth) / 2, mapRect.y - GameUI.ButtonSpacing - 13, m_scrollUp, canScrollUp))
		{
			m_viewRect.y += scrollAmount;
			m_viewRect = Clamp(m_viewRect);
			return;
		}

		bool canScrollDown = m_viewRect.y > 0;
		if (GameUI.Button(mapRect.x + (mapRect.width - GameUI.ButtonWidth) / 2, mapRect.yMax + GameUI.ButtonSpacing, m_scrollDown, canScrollDown))
		{
			m_viewRect.y -= scrollAmount;
			m_viewRect = Clamp(m_viewRect);
			return;
		}

		bool canScrollRight = m_viewRect.xMax < MiniMap.width;
		if (GameUI.Button(mapRect.xMax + GameUI.ButtonSpacing, mapRect.y + (mapRect.height - GameUI.ButtonHeight) / 2, m_scrollRight, canScrollRight))
		{
			m_viewRect.x += scrollAmount;
			m_viewRect = Clamp(m_viewRect);
			return;
		}

		bool canScrollLeft = m_viewRect.x > 0;
		if (GameUI.Button(mapRect.x - GameUI.ButtonSpacing - 13, mapRect.y + (mapRect.height - GameUI.ButtonHeight) / 2, m_scrollLeft, canScrollLeft))
		{
			m_viewRect.x -= scrollAmount;
			m_viewRect = Clamp(m_viewRect);
			return;
		}

		// Zooming in stops once the view is 16 texels wide or less.
		bool canZoomIn = m_viewRect.width > 16;
		if (GameUI.Button(mapRect.x + (mapRect.width - GameUI.ButtonWidth) / 2 - GameUI.ButtonWidth * 2, mapRect.yMax + GameUI.ButtonSpacing, m_zoomIn, canZoomIn))
		{
			ZoomIn();
		}
		bool canZoomOut = m_viewRect.width < MiniMap.width;
		if (GameUI.Button(mapRect.x + (mapRect.width - GameUI.ButtonWidth) / 2 + GameUI.ButtonWidth * 2, mapRect.yMax + GameUI.ButtonSpacing, m_zoomOut, canZoomOut))
		{
			ZoomOut();
		}

		// Zoom in and out with mouse wheel
		float scroll = GameUI.GetMouseWheel(mapRect);
		if (canZoomIn && scroll > 0)
		{
			ZoomIn();
		}
		// No guard needed: ZoomOut falls back to the full map.
		if (scroll < 0)
		{
			ZoomOut();
		}

		// Inverts CenterView, flipping y since screen y grows down; e.g. map height 512, view
		// (100,200,64,64), mouse at the panel's top-left gives texel (100.2, 248.2) and tile (50,
		// 248).
		float fx = (GameUI.MousePosition.x - mapRect.x + 0.5f) / (mapRect.width - 1);
		float fy = 1 - (GameUI.MousePosition.y - mapRect.y + 0.5f) / (mapRect.height - 1);// reverse direction
		float x = m_viewRect.x + fx * m_viewRect.width;
		float y = MiniMap.height - (m_viewRect.y + fy * m_viewRect.height);
		Point pos = new Point((int) x / 2, (int) y);

		if (mapRect.Contains(GameUI.MousePosition) && GameUI.GetMouseButtonUp(0))
		{
			if (mapRect.Contains(GameUI.MousePosition))
			{
				WorldUI.Instance.SetView(pos);
			}
			if (OnDone != null)
			{
				OnDone();
			}
			Destroy(gameObject);
		}

		// OK or the world-map key closes without moving the main view.
		if (GameUI.Button(rect.xMax - GameUI.ButtonWidth - GameUI.ButtonSpacing, rect.yMax - GameUI.ButtonHeight - GameUI.ButtonSpacing, GameUI.OkButton) ||
			GameUI.KeyPressed(KeyCommand.ShowWorldMap))
		{
			if (OnDone != null)
			{
				OnDone();
			}
			Destroy(gameObject);
		}
	}
}
