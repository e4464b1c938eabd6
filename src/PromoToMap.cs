/*
 * Inherits GameToMap unchanged, so leaving the promo runs the same map-return chain.
 */
using UnityEngine;

public class PromoToMap : GameToMap {

}
