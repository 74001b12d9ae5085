/*
 * Maps controller button events to a sprite and material for the current build platform. Designers
 * fill a serialized list of per-platform containers, each one pre-filled with one definition per
 * button event. On the first GetSprite call, the container whose platform matches the build target
 * is chosen, or the first container if none match. That choice is cached in static fields for
 * every later call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TordeRel;

public class ControllerButtonSpriteManager : SingletonInitializationBehaviour<ControllerButtonSpriteManager>
{
	[Serializable]
	public class ControllerSpriteAndMaterial
	{
		public UnityEngine.Sprite sprite;
		public UnityEngine.Material spriteMaterial;
	}

	[Serializable]
	private class ControllerPlatformSpriteDefinition
	{
		public PortalInputActions.ButtonEvent eventName;
		public ControllerSpriteAndMaterial spriteAndMaterial;

		public ControllerPlatformSpriteDefinition(PortalInputActions.ButtonEvent eventName)
		{
			this.eventName = eventName;
		}
	}

	[Serializable]
	private class ControllerPlatformContainer
	{
		public PlatformHelper.Platform platform;
		/// <summary>
		/// New containers start with one entry for each of 13 button events, so only the sprite and
		/// material need assigning in the inspector.
		/// </summary>
		public List<ControllerPlatformSpriteDefinition> definitions = new List<ControllerPlatformSpriteDefinition>
		{
			new ControllerPlatformSpriteDefinition(PortalInputActions.ButtonEvent.A),
			new ControllerPlatformSpriteDefinition(PortalInputActions.ButtonEvent.B),
			new ControllerPlatformSpriteDefinition(PortalInputActions.ButtonEvent.DOWN),
			new ControllerPlatformSpriteDefinition(PortalInputActions.ButtonEvent.L3),
			new ControllerPlatformSpriteDefinition(PortalInputActions.ButtonEvent.LB),
			new ControllerPlatformSpriteDefinition(PortalInputActions.ButtonEvent.LEFT),
			new ControllerPlatformSpriteDefinition(PortalInputActions.ButtonEvent.R3),
			new ControllerPlatformSpriteDefinition(PortalInputActions.ButtonEvent.RB),
			new ControllerPlatformSpriteDefinition(PortalInputActions.ButtonEvent.RIGHT),
			new ControllerPlatformSpriteDefinition(PortalInputActions.ButtonEvent.START),
			new ControllerPlatformSpriteDefinition(PortalInputActions.ButtonEvent.UP),
			new ControllerPlatformSpriteDefinition(PortalInputActions.ButtonEvent.X),
			new ControllerPlatformSpriteDefinition(PortalInputActions.ButtonEvent.Y),
		};
	}

	private static ControllerPlatformContainer selectedContainer = null;

	/// <summary>
	/// Static, so the platform choice is made once and shared by all callers; replacing the list
	/// later does not change which container is used.
	/// </summary>
	private static bool isInitialized = false;

	private static void Initialize()
	{
		if (isInitialized)
		{
			return;
		}
		isInitialized = true;
		selectedContainer = instance.definitions.FirstOrDefault(x => x.platform == PlatformHelper.GetBuildTargetPlatform());
		if (selectedContainer == null)
		{
			// Requires at least one container in the list, since First throws on an empty list.
			selectedContainer = instance.definitions.First();
		}
	}

	public static ControllerSpriteAndMaterial GetSprite(PortalInputActions.ButtonEvent eventName)
	{
		Initialize();
		var spriteDefinition = selectedContainer.definitions.FirstOrDefault(x => x.eventName == eventName);
		// An event with no definition in the chosen container yields null, so callers must handle
		// a missing sprite.
		if (spriteDefinition == null)
		{
			return null;
		}
		else
		{
			return spriteDefinition.spriteAndMaterial;
		}
	}

	[UnityEngine.SerializeField]
	private List<ControllerPlatformContainer> definitions = new List<ControllerPlatformContainer>() { new ControllerPlatformContainer() };
}
