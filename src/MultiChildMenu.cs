/*
 * A menu screen with a selection wheel whose items each open a child window with the same object
 * name. When shown it checks that every wheel item has a matching child, wires the wheel callbacks
 * and centres on the requested or default item. Centring on an item records it as the next screen
 * and closes the open one; when movement finishes, the next screen is activated and opened. Hiding
 * deactivates all children and clears focus and screen state.
 */
using UnityEngine;
using System;

public class MultiChildMenu<T> : UISingletonScreen<MultiChildMenu<T>>
{
    [Header( "-= Control =-" )]
    [SerializeField] protected GameObject m_SelectionWheel;

    [Header( "-= Content =-" )]
    [SerializeField] protected FFWindow[] m_ChildScreens;
    [SerializeField] protected FFGridWrap m_WheelGrid;

    protected FFWindow m_NextScreen;
    protected FFWindow m_ActiveScreen;

    protected string m_NextFocus;

    public void ShowMenuWithTarget( string lInitialTarget )
    {
        // Stored before ShowMenu so the next-frame step centres the wheel on it.
        m_NextFocus = lInitialTarget;
        ShowMenu();
    }

    public override void ShowMenu()
    {
        base.ShowMenu();
    }

    public override void ShowMenu_InvokeNextFrame()
    {
        base.ShowMenu_InvokeNextFrame();

        if( string.IsNullOrEmpty( m_NextFocus ) )
        {
            // With no target, focus defaults to the name of the first child screen.
            m_NextFocus = m_ChildScreens[ 0 ].name;
        }

        if( m_WheelGrid == null && m_SelectionWheel != null )
        {
            // The grid is looked up under the wheel only if none was assigned.
            m_WheelGrid = m_SelectionWheel.GetComponentInChildren<FFGridWrap>();
        }

        if( m_WheelGrid != null )
        {
            m_WheelGrid.CenterOnChildCallback( _FinishedMovingCallback, _CenterOnChildCallback );
            m_WheelGrid.DragCallback( _OnDragStart, _OnDragFinish );

            Transform gridTransform = m_WheelGrid.transform;
            for( int i = 0; i < gridTransform.childCount; ++i )
            {
                // A mismatch is only logged; the item stays on the wheel.
                if( GetChildPage( gridTransform.GetChild( i ).name ) == null )
                {
                    Debug.LogError( "Unable to find child window matching the menu item name '" + gridTransform.GetChild( i ).name + "'" );
                }
            }

            // Centring drives the callbacks that pick and open the matching screen.
            m_WheelGrid.CenterOnChild( m_NextFocus );
        }
    }

    public override void HideMenu()
    {
        base.HideMenu();

        for( int i = 0; i < m_ChildScreens.Length; ++i )
        {
            m_ChildScreens[ i ].gameObject.SetActive( false );
        }

        m_NextFocus = string.Empty;
        m_NextScreen = null;
        m_ActiveScreen = null;
    }

    protected FFWindow GetChildPage( string lName )
    {
        for( int i = 0; i < m_ChildScreens.Length; ++i )
        {
            if( m_ChildScreens[ i ].name.Equals( lName ) )
            {
                return m_ChildScreens[ i ];
            }
        }

        return null;
    }

    protected virtual void _FinishedMovingCallback()
    {
        // Nothing happens when the wheel settles on the screen already open.
        if( m_NextScreen == m_ActiveScreen )
        {
            return;
        }

        m_ActiveScreen = m_NextScreen;

        if( !m_ActiveScreen.gameObject.activeInHierarchy )
        {
            m_ActiveScreen.gameObject.SetActive( true );
        }

        m_ActiveScreen.OpenWindow();
    }

    protected virtual void _CenterOnChildCallback( GameObject lChild )
    {
        m_NextScreen = GetChildPage( lChild.name );

        // Moving to a different item closes the current screen at once, the same as starting a
        // drag.
        if( m_NextScreen != m_ActiveScreen )
        {
            _OnDragStart();
        }

        if( m_NextScreen == null )
        {
            Debug.LogError( "CRITICAL ERROR: Unable to find child page matching the menu item name '" + lChild.name + "'" );
        }
    }

    protected virtual void _OnDragStart()
    {
        if( m_ActiveScreen != null )
        {
            // The closed screen is cleared so the next settle opens a new one.
            m_ActiveScreen.CloseWindow( m_ActiveScreen.name );
            m_ActiveScreen = null;
        }
    }

    protected void _OnDragFinish()
    {

    }
}
