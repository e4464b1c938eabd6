/*
 * Hides an area's blocking object once the configured area is owned. UnlockArea hides it, marks
 * the area owned and adds the area's cash and coin prizes to the user model. Init must run first
 * so the area data is loaded.
 */
using System;
using UnityEngine;

public class AreaSetup : BaseBehaviour
{
    public int areaId;
    public GameObject obstacle;
    public AddonsDecorator decorator;

    private ConfigModel _configModel;
    private UserModel _userModel;
    private AreaData _areaData;

    protected override void Init()
    {
        _configModel = _mainController.GetModel("Config") as ConfigModel;
        _userModel = _mainController.GetModel("User") as UserModel;

        // The id is the second underscore-separated part of the object name, and config areas are
        // zero-based, so "area_3" reads index 2.
        areaId = int.Parse(gameObject.name.Split('_')[1]);
        _areaData = _configModel.GetArea(areaId - 1);

        if (_areaData.owned)
        {
            gameObject.SetActive(false);
        }
    }

    protected override void Clean()
    {
        _configModel = null;
        _userModel = null;
        _areaData = null;
    }
	
    public void UnlockArea()
    {
        gameObject.SetActive(false);

        if (_areaData != null)
        {
            _areaData.owned = true;

            int cashPrize = _areaData.cashPrize;
            int coinPrize = _areaData.coinPrize;

            _userModel.Cash += cashPrize;
            _userModel.Coins += coinPrize;
        }
    }
}
